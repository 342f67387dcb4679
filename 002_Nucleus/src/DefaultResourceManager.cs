using System;
using System.Collections.Generic;

namespace Nucleus
{
    /// <summary>
    /// Keeps disposable resources in named groups, so a whole group can be disposed at once.
    /// Resources live until their group is disposed or the manager is disposed; an engine reset
    /// keeps them, since content kept across a reset may still use them (e.g. the streams of
    /// on-demand models). Registering may happen from any thread.
    /// </summary>
    public class DefaultResourceManager : IResourceManager
    {
        protected Dictionary<string, List<IDisposable>> groups = new Dictionary<string, List<IDisposable>>();

        /// <summary>
        /// Null resources are kept out.
        /// </summary>
        public void RegisterResource(string groupName, IDisposable resource)
        {
            if (resource == null)
            {
                return;
            }
            lock (groups)
            {
                List<IDisposable> group;
                if (!groups.TryGetValue(groupName, out group))
                {
                    group = new List<IDisposable>();
                    groups.Add(groupName, group);
                }
                group.Add(resource);
            }
        }

        /// <summary>
        /// Disposes the group's resources and forgets the group. An unknown group does nothing.
        /// </summary>
        public void DisposeResourceGroup(string groupName)
        {
            List<IDisposable> group;
            lock (groups)
            {
                if (!groups.TryGetValue(groupName, out group))
                {
                    return;
                }
                groups.Remove(groupName);
            }
            for (int i = 0; i < group.Count; i++)
            {
                group[i].Dispose();
            }
        }

        public void Reset()
        {
        }

        public void Dispose()
        {
            string[] names;
            lock (groups)
            {
                names = new string[groups.Count];
                groups.Keys.CopyTo(names, 0);
            }
            for (int i = 0; i < names.Length; i++)
            {
                DisposeResourceGroup(names[i]);
            }
        }
    }
}
