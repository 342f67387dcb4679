using System;

namespace Nucleus
{
    /// <summary>
    /// Interface for a ResourceManager for ownership over GraphicDevice owned objects,
    /// with extended Dispose logical frame.
    /// </summary>
    public interface IResourceManager : IEngineManager
    {
        /// <summary>
        /// Registers a resource with the specified groupName.
        /// </summary>
        /// <param name="groupName">Resource groupName</param>
        /// <param name="resource">The object to be registered.</param>
        void RegisterResource(string groupName, IDisposable resource);
        /// <summary>
        /// Disposes all resources in the specified group.
        /// </summary>
        /// <param name="groupName">Group name</param>
        void DisposeResourceGroup(string groupName);
    }
}
