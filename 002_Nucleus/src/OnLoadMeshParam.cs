namespace Nucleus
{
    /// <summary>
    /// What OnDemandManager hands to a queued mesh read: the model, the mesh slot and its bounding
    /// sphere data.
    /// </summary>
    public class OnLoadMeshParam
    {
        public NucleusModel Model;
        public int Index;
        public NucleusModelBoundingSphereData Data;
    }
}
