namespace Galmeria.Genesis.SoftwareUpdater.Common
{
    /// <summary>
    /// Status values to set on DownloadJobInfo class.
    /// </summary>
    public enum DownloadJobStatus
    {
        /// <summary>
        /// Explicit zero makes NotStarted the default value of an unset status.
        /// </summary>
        NotStarted = 0,
        Started,
        Completed,
        Error,
        Suspended,
        Canceled,
        Unknown,
        /// <summary>
        /// A started job is downloading: BITS reports no other state for it.
        /// </summary>
        Downloading = Started
    }
}
