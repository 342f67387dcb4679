using System.Diagnostics;
using Microsoft.Xna.Framework;

namespace Nucleus.Skinning
{
    /// <summary>
    /// Keyframe holding a position, scale and rotation at one frame number.
    /// </summary>
    [DebuggerDisplay( "T:{Frame}" )]
    public class Frame_Skinned : IBaseKeyframe
    {
        /// <summary>
        /// This vector array will keep the position
        /// of the specific model on a particular configuration, as well the scale and orientation ( expressed in quaternion )
        /// </summary>
        public Vector3 Position, Scale;

        /// <summary>
        /// This quaternion array will keep the orientation of the specific model's mesh
        /// on a particular configuration
        /// </summary>
        public Quaternion Orientation;

        /// <summary>
        /// Creates a keyframe by decomposing the given transform
        /// </summary>
        public Frame_Skinned( int frame, Matrix transform )
        {
            this.Frame = frame;
            // Decompose writes straight into the public fields; a matrix with shear or zero scale
            // may not split cleanly.
            transform.Decompose( out Scale, out Orientation, out Position );
        }

        public Frame_Skinned( int frame, Vector3 trans, Vector3 sca, Quaternion orientation )
        {
            this.Frame = frame;
            this.Position = trans;
            this.Scale = sca;
            this.Orientation = orientation;
        }

        /// <summary>
        /// Parameterless constructor kept private so only the two public constructors are used in
        /// code, while still allowing reflection-based creation.
        /// </summary>
        private Frame_Skinned() { }

        public int Frame
        {
            get;
            set;
        }
    }
}
