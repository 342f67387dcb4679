/*
 * Holds a character's special attacks. ForceSettings keeps a ForceCollection plus two selected
 * forces, and Force carries range, power and SP cost and builds collision shapes around a given
 * position.
 */
#region Using

using Nucleus;
using Microsoft.Xna.Framework;

#endregion

namespace Futuron.Attribute.SpecialForce
{
    public class ForceSettings : IForceSettings
    {
        #region Constructor

        public ForceSettings()
        {
            this.Specials = new ForceCollection();
            // Both default slots get identical KickPunch values and differ only in Clip, 1 and 2.
            this.SelectedForce1 = new Force()
            {
                Clip = 1,
                Name = "KickPunch",
                Power = 1f,
                Range = 50f,
                SPCost = 12f,
            };
            this.SelectedForce2 = new Force()
            {
                Clip = 2,
                Name = "KickPunch",
                Power = 1f,
                Range = 50f,
                SPCost = 12f,
            };
        }

        #endregion

        #region Properties

        public ForceCollection Specials { get; set; }
        public IForce SelectedForce1 { get; set; }
        public IForce SelectedForce2 { get; set; }

        #endregion
    }

    public class Force : IForce
    {
        #region Properties

        public string Name { get; set; }
        public int Clip { get; set; }
        public float Range { get; set; }
        public float Power { get; set; }
        public float SPCost { get; set; }
        public PowerDirectionEnum Diretion { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// A sphere centred on the given position with Range as its radius; for example, Range 50
        /// covers 50 units in every direction.
        /// </summary>
        public BoundingSphere GetGlobalCollider(Vector3 position)
        {
            return new BoundingSphere(position, this.Range);
        }

        /// <summary>
        /// Range plays no part here: the ray starts at the position and runs along the given
        /// direction without end.
        /// </summary>
        public Ray GetFrontalCollider(Vector3 position, Vector3 direction)
        {
            return new Ray(position, direction);
        }

        #endregion
    }
}
