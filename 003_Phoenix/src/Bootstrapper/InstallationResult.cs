using WixToolset.BootstrapperApplicationApi;
using System;

namespace Phoenix.Bootstrapper
{
    public class InstallationResult
    {
        /// <summary>
        /// Maps a package state to a result label. Unknown, Obsolete and Superseded all count as
        /// "Unknown". Any state not listed throws.
        /// </summary>
        public static string FromPackageState(PackageState result)
        {
            switch (result)
            {
                case PackageState.Unknown:
                case PackageState.Obsolete:
                case PackageState.Superseded:
                    return "Unknown";
                case PackageState.Absent:
                    return "Failed";
                case PackageState.Present:
                    return "Succeeded";
                default:
                    throw new ArgumentOutOfRangeException("result", result, null);
            }
        }

        /// <summary>
        /// The result returned from the MSI upgrade operation. Will be matched up against the _ResultKeys array in package.xml
        /// </summary>
        public string ResultKey { get; set; }

        /// <summary>
        /// The state of the entire installation
        /// </summary>
        public MainModel.InstallFinalState Result { get; set; }

        /// <summary>
        /// The main message to be displayed on the final installation screen
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The description that follows the message
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// In the case of failures, this contains the applicable error message.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
