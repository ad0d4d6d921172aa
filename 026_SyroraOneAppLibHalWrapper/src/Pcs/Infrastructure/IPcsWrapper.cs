namespace Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure;

public interface IPcsWrapper
{
    /// <summary>
    /// Downloads any necessary packages of all
    /// available hearing instruments
    /// </summary>
    /// <returns>true if all packages were downloaded, false if some errors appeared and partial data was stored</returns>
    Task<bool> DownloadHiidPackage();

    /// <summary>
    /// Downloads specific release package of specific hearing instrument for the needs of diagnostics
    /// </summary>
    /// <param name="genericModelUid">Generic model uid URID.0100.3268 value of hearing instrument</param>
    /// <param name="releasePackageVersion">Version of release package of hearing instrument</param>
    /// <returns>true if release package was installed for the given uid and version. false if some errors appeared</returns>
    Task<bool> DownloadReleasePackage(uint genericModelUid, Version releasePackageVersion);
}
