using System;
namespace Nucleus
{
    /// <summary>
    /// Manager for LAN Updates and Internet Updates if needed.
    /// </summary>
    public interface IUpdateManager : IEngineManager
    {
        /// <summary>
        /// Version of the Current running application.
        /// </summary>
        ApplicationVersion Version { get; set; }

        /// <summary>
        /// Indicates if an update is available. Can be true even if you are already at the latest version.
        /// </summary>
        bool UpdateAvailable { get; }
        /// <summary>
        /// Description of http url to get the version of the latest build for automatic internet updates.
        /// </summary>
        string GetLatestVersionURL { get; set; }
        /// <summary>
        /// Description of the server url to get the latest version for LAN updates.
        /// </summary>
        string ServerUpdatesDirectory { get; set; }
        /// <summary>
        /// Specified local server local latest version. Requires ServerUpdatesDirectory to be set to work.
        /// Test with &lt; to tell if server has an update for you.
        /// </summary>
        float ServerVersion { get; set; }
        /// <summary>
        /// Indicates if the update manager is still working by searching the server or downloading an update.
        /// </summary>
        bool Working { get; }
        /// <summary>
        /// Indicates if an update is downloading from the server.
        /// </summary>
        bool Updating { get; }
        /// <summary>
        /// Indicates if the update manager is still working on finding the latest version from the server.
        /// </summary>
        bool LookingForUpdate { get; }

        /// <summary>
        /// Looks for updates, both on the LAN server or by checking the internet version URL.
        /// </summary>
        void LookForUpdate();
        /// <summary>
        /// Calls the updater to download an update. Set runningUpdater if you want to Close the current application during update process so your files can get updated too.
        /// </summary>
        /// <param name="runningUpdater"></param>
        void Update(bool runningUpdater);
    }
}
