namespace Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure.Ccs;

/// <summary>
/// Responsible for checking the required files,
/// downloading if they are missing, waiting for the download.
/// Responsible for serving the paths as readonly, disposable objects.
/// </summary>
internal interface IPcsCapabilityDownloader
{
    /// <summary>
    /// NOTE:
    /// a current limitation is that ALL or none operation,
    /// would be wanted to really support full (not just partial)
    /// download.
    /// </summary>
    /// <returns>bool indicating success or failure</returns>
    Task<bool> EnsureDataDownloaded();

    /// <summary>
    /// Get the Hal and Instrument Configuration file paths for the latest downloaded Capability.
    /// </summary>
    (string Url, string Secret) GetData();
}
