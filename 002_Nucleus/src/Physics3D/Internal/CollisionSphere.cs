/*
 * A physics object sized by one radius that is kept in step with its 3D scale. Setting Radius
 * makes the scale uniform, setting Scale derives the radius through Vector3Util.Average, and
 * Sphere reads or writes position and radius together.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nucleus.Editor;
using Nucleus.Rendering;

namespace Nucleus.Physics3D.Internal
{
    public class CollisionSphere : PhysicObject3D
    {

        #region Variables

        protected Vector3 scale;
        protected float radius;

        #endregion

        #region Constructor

        public CollisionSphere ()
        {
            // Going through the Radius setter also sets scale to (1, 1, 1).
            Radius = 1;
        }

        #endregion

        #region Properties

        public BoundingSphere Sphere
        {
            get
            {
                return new BoundingSphere (Position, Radius);
            }
            set
            {
                Position = value.Center;
                Radius = value.Radius;
            }
        }

        public override Vector3 Scale 
        {
            get { return scale; }
            set
            {
                scale = value;
                radius = Vector3Util.Average (value);
            }
        }

        public float Radius 
        {
            get { return radius; }
            set
            {
                radius = value;
                // For example, Radius = 2 stores scale (2, 2, 2).
                scale = new Vector3(value);
            }
        }

        #endregion

    }

}
