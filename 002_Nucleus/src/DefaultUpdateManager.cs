using System;
using System.Linq;
using System.Net;
using System.Globalization;

namespace Nucleus
{
    /// <summary>
    /// An engine UpdateManager
    /// </summary>
    public class DefaultUpdateManager : IUpdateManager
    {
        /// <summary>
        /// The directory in the isoStore to save/read updates from
        /// </summary>
        public static string UpdateFolder = "update";

        /// <summary>
        /// The name of the update file. This file is what tells the update manager what and when to perform actions
        /// THis file is created by the platformDeployment tool
        /// </summary>
        public static readonly string UpdateFileName = "update.up";

        /// <summary>
        /// The folder in the ISO that the update files should be copied to
        /// </summary>
        public static readonly string FilesFolder = "files";

        /// <summary>
        /// The property and AppVersion share one static value, so every instance sees the same
        /// version.
        /// </summary>
        public ApplicationVersion Version 
        { 
            get
            {
                return AppVersion;
            }
            set
            {
                AppVersion = value;
            }
        }

        /// <summary>
        /// The ApplicationVersion
        /// </summary>
        public static ApplicationVersion AppVersion { get; set; }

        public bool Working { get; protected set; }
        public bool Updating { get; protected set; }

        /// <summary>
        /// The full url (http os is not defined)to get the latest version from
        /// </summary>
        public static string UP_GetLatestVersionURL = "";
        /// <summary>
        /// Backed by a static field, so setting it on one instance changes it for all of them.
        /// </summary>
        public string GetLatestVersionURL
        {
            get
            {
                return UP_GetLatestVersionURL;
            }
            set
            {
                UP_GetLatestVersionURL = value;
            }
        }

        /// <summary>
        /// The full url (http os is not defined) to the directory that holds the update information
        /// Includes one file file with pre-latest version, and one directory of files
        /// </summary>
        public static string UP_ServerUpdatesDirectory = "";
        public string ServerUpdatesDirectory
        {
            get
            {
                return UP_ServerUpdatesDirectory;
            }
            set
            {
                UP_ServerUpdatesDirectory = value;
            }
        }

        public DefaultUpdateManager()
        {
            Version = new ApplicationVersion
            {
                Date = new DateTime(2012, 10, 21, 14, 00, 00),
                Version = 1.0f,
            };
        }

        #region IUpdateManager Members

        /// <summary>
        /// Indicates if there is an update available to apply
        /// </summary>
        public bool UpdateAvailable { get; set; }

        /// <summary>
        /// True if looking for an update from the server
        /// </summary>
        public bool LookingForUpdate { get; protected set; }

        /// <summary>
        /// The version on the server
        /// </summary>
        public float ServerVersion { get; set; }

        /// <summary>
        /// Tells the update manager to look for an update from the server asynchronously
        /// Sets the UpdateAvailable proeprty with appropriate data
        /// </summary>
        public void LookForUpdate()
        {
            // With an empty URL no check runs and LookingForUpdate stays false.
            if (!string.IsNullOrEmpty(GetLatestVersionURL))
            {
                try
                {
                    UriBuilder uri = new UriBuilder(GetLatestVersionURL);
                    // The scheme is always forced to http, whatever the configured URL says.
                    uri.Scheme = "http";

                    LookingForUpdate = true;

                    WebClient client = new WebClient();
                    client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(c_LookForUpdateCompleted);
                    // The completion handler runs later, and until then LookingForUpdate is true.
                    client.DownloadStringAsync(uri.Uri);
                }
                catch
                {
                    // Only failures while building the URI or starting the request land here.
                    LookingForUpdate = false;
                }
            }
        }

        private void c_LookForUpdateCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Cleared first so that a failed download or parse still ends the looking state.
            LookingForUpdate = false;

            try
            {
                // e.Result throws if the download failed, and the empty catch below swallows that
                // failure and any parse error as well.
                string raw = e.Result;
                // Invariant culture, so "1.5" parses the same on every device locale.
                float ret = float.Parse(raw, CultureInfo.InvariantCulture);
                ServerVersion = ret;

                // UpdateAvailable is set only to true and never cleared here.
                if (ret > Version.Version)
                {
                    UpdateAvailable = true;
                }
            }
            catch
            {
            }
        }

        public void Update(bool up)
        {
        }

        public void Reset()
        {

        }

        public void Dispose()
        {
        }

        #endregion
    }
}
