using Microsoft.Xna.Framework;
using Nucleus.Skinning;

namespace Nucleus
{
    /// <summary>
    /// Interface for an Actor with a model that can be loaded on demand.
    /// </summary>
    public interface IModelActor : IActor, I3D, IPickedOriented
    {
        /// <summary>
        /// Indicates the size of the Actor, so it knows the significance of loading it.
        /// </summary>
        float OnDemandSize { get; set; }

        /// <summary>
        /// Indicates if this object should be loaded on demand via the OnDemandManager.
        /// </summary>
        bool LoadOnDemand { get; set; }

        /// <summary>
        /// Indicates the place this model is located for OnDemand loading.
        /// </summary>
        string ModelPlace { get; set; }

        /// <summary>
        /// Takes no arguments, so handlers must query this actor itself for the loaded model.
        /// </summary>
        event SetVoid OnModelLoaded;
    }
}
