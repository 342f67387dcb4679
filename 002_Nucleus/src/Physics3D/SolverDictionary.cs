/*
 * Maps a Type to its IPhysicsSolver, adding nothing to Dictionary.
 */
using System;
using System.Collections.Generic;

namespace Nucleus.Physics3D
{
    public class SolverDictionary : Dictionary<Type,IPhysicsSolver>
    {
    }
}
