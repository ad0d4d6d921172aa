/*
 * Ensures a release package is downloaded from PCS, one request at a time. A request comes either
 * from a connected hearing instrument, which is turned into a payload of port, generic model and
 * package version, or from a payload built by the caller. Both paths share one semaphore-guarded
 * method that logs the work and turns any exception into a false result.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pcs.Contracts;
using Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pcs;

internal sealed class ReleasePackageInstaller(
    IPcsWrapper pcsWrapper,
    IAppLogger<ReleasePackageInstaller> logger
) : IReleasePackageInstaller, IReleasePackageInstallerInternal
{
    /// <summary>
    /// Initial and maximum count of 1 make this a mutex; it serializes callers only because one
    /// shared instance is registered.
    /// </summary>
    private readonly SemaphoreSlim _pcsSynchronizationSemaphore = new(1, 1);

    public Task<bool> EnsureReleasePackageInstalled(IHearingInstrument hearingInstrument)
    {
        var hiidGenericModelUid = hearingInstrument.IdentificationData.GenericModel;
        var hiidReleasePackageVersion = hearingInstrument.IdentificationData.ReleasePackageVersion;
        // The port is used only for logging below; only the generic model and version go to the
        // download.
        var payload = new ReleasePackagePayload(hearingInstrument.Port, hiidGenericModelUid, hiidReleasePackageVersion);

        return EnsureReleasePackageInstalledInternalAsync(payload);
    }

    public Task<bool> EnsureReleasePackageInstalled(ReleasePackagePayload payload)
    {
        return EnsureReleasePackageInstalledInternalAsync(payload);
    }

    private async Task<bool> EnsureReleasePackageInstalledInternalAsync(ReleasePackagePayload payload)
    {
        try
        {
            // Concurrent callers queue here, and each one then runs its own download in turn.
            await _pcsSynchronizationSemaphore.WaitAsync();

            logger.LogOperationStarted("Checking device packages from PCS for HI with port: " + payload.Port);

            var result = await pcsWrapper.DownloadReleasePackage(payload.GenericModelUid, payload.Version);

            logger.LogOperationEnded($"Finished downloading Release package with result {result}");

            return result;
        }
        catch (Exception e)
        {
            logger.LogOperationFailed(e);
            // A false result covers both a failed download and any exception, so callers cannot
            // tell the two apart.
            return false;
        }
        finally
        {
            // Releasing in finally keeps a failed or throwing download from blocking every later
            // caller.
            _pcsSynchronizationSemaphore.Release();
        }
    }
}
