/*
 * Callback delegate that receives a single IPhysicObject3D and returns nothing.
 */
using Nucleus.Physics3D;

namespace Nucleus
{
    public delegate void SetIPhysicObject3D(IPhysicObject3D obj);
}
