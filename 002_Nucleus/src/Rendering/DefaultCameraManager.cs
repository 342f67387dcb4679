namespace Nucleus.Rendering
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Represents a class that controls current camera states.
    /// </summary>
    public class DefaultCameraManager : ICameraManager
    {
        #region Properties
        #region ICameraManager Members

        /// <summary>
        /// Gets or sts the current Camera2D.
        /// </summary>
        [NSerialize(false)]
        public ICamera2D Camera2D
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the current Camera3D.
        /// </summary>
        [NSerialize(false)]
        public ICamera3D Camera3D
        {
            get;
            set;
        }

        #endregion ICameraManager Members
        #endregion Properties
        #region Methods
        #region ICameraManager Members

        /// <summary>
        /// Sets all cameras to null;
        /// </summary>
        public void Reset()
        {
            // After a reset, EndDraw finds no 3D camera and draws nothing until a new one is set.
            this.Camera2D = null;
            Camera3D = null;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        public void DeserializedAll()
        {
        }

        /// <summary>
        /// Sets cameras to null.
        /// </summary>
        public void Dispose()
        {
            // Dispose only clears the references; the cameras are not disposed.
            this.Camera2D = null;
            Camera3D = null;
        }
        #endregion ICameraManager Members
        #endregion Methods
    }
}
