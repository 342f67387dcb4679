/*
 * Records which Type serves as the 3D physics manager, set to Nucleus.Physics3D.PhysicsManager3D.
 */
using System;

namespace Nucleus
{
    public class ManagerManager
    {
        public Type PhysicsManager3D;

        public ManagerManager()
        {
            PhysicsManager3D = typeof(Nucleus.Physics3D.PhysicsManager3D);
        }
    }
}
