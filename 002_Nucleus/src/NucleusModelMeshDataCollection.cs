using System.Collections.Generic;

namespace Nucleus
{
    public class NucleusModelMeshDataCollection:List<NucleusModelMeshData>
    {
        /// <summary>
        /// Properly collect the size of all MeshData (even just temporary in an Archive) as this will be of vital interest for the Garbage Collector,
        /// that might not just swipe everything as soon as this extra little memory is needed.
        /// </summary>
        /// <param name="meshData"></param>
        public new void Add(NucleusModelMeshData meshData)
        {
            // This hides List.Add rather than overriding it. Adds made through a List reference,
            // AddRange or Insert are not counted, and removals never decrease the counter.
            base.Add(meshData);
            NucleusModelData.GeneralCurrentMeshes++;
        }
    }
}
