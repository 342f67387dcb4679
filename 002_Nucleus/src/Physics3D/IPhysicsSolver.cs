namespace Nucleus.Physics3D
{
    /// <summary>
    /// Interface for a physics solver, to compute collision responses from detection.
    /// </summary>
    public interface IPhysicsSolver
    {
        /// <summary>
        /// Solve a simulation between A and B and yourself.
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <param name="dt"></param>
        void Solve(IPhysicObject3D A, IPhysicObject3D B, ref float dt);
    }
}
