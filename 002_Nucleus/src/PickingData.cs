using Microsoft.Xna.Framework;

namespace Nucleus
{
    /// <summary>
    /// Picking data. Used for the <see cref="PickingAction_Common"/>
    /// </summary>
    public struct PickingData
    {
        /// <summary>
        /// A struct, so copies are independent; a default value has a null Actor and a zero Axis.
        /// </summary>
        public IActor Actor;
        public Vector3 Axis;
    }
}
