/*
 * Front for PCS package downloads. Each public call runs through RunOperation, which first makes
 * sure the PCS capability data is available and only then starts the package operation and
 * converts its result to a boolean. When the capability cannot be obtained, the package operation
 * is skipped and false is returned. Log entries are tagged with the public method's name through
 * CallerMemberName.
 */
using Syrora.MpConfig;
using Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure.Ccs;
using Syrora.OneApp.Lib.Diagnostics.Contracts;

using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure;

internal sealed class PcsWrapper : IPcsWrapper
{
    private readonly IPcsCapabilityDownloader _pcsCapabilityDownloader;
    private readonly IHiidPackageUpdater _hiidPackageUpdater;
    private readonly IReleasePackageUpdater _releasePackageUpdater;
    private readonly IAppLogger<PcsWrapper> _logger;
    
    public PcsWrapper(IPcsCapabilityDownloader pcsCapabilityDownloader, IHiidPackageUpdater hiidPackageUpdater, IReleasePackageUpdater releasePackageUpdater, IAppLogger<PcsWrapper> logger)
    {
        _pcsCapabilityDownloader = pcsCapabilityDownloader;
        _hiidPackageUpdater = hiidPackageUpdater;
        _releasePackageUpdater = releasePackageUpdater;
        _logger = logger;
    }
    
    public Task<bool> DownloadHiidPackage()
    {
        // Succeeds only when every returned package is Installed. An empty package list also
        // counts as success, because All returns true when there are no elements.
        return RunOperation(() => _hiidPackageUpdater.CheckForHiidPackageUpdates(),
            result => result.Result.All(package => package.Status == PackageAvailabilityStatus.Installed));
    }

    public Task<bool> DownloadReleasePackage(uint genericModelUid, Version releasePackageVersion)
    {
        // Here success means the release package status is Available, not Installed.
        return RunOperation(() =>
        {
            return _releasePackageUpdater.EnsureReleasePackageAvailability(genericModelUid, releasePackageVersion);
        }, result => result.Result.Status == PackageAvailabilityStatus.Available);
    }
    
    private async Task<bool> RunOperation<TResult>(Func<Task<TResult>> operation, Func<TResult, bool> resultConverter, [CallerMemberName] string caller = "")
    {
        _logger.LogOperationStarted(caller: caller);
        var ensureDescriptorDownloaded = await _pcsCapabilityDownloader.EnsureDataDownloaded();
        if (!ensureDescriptorDownloaded)
        {
            _logger.LogOperationFailed("Failed to download PCS data", caller);
            return false;
        }
        // Exceptions from the operation propagate to the caller without an end log entry.
        var queryResult = await operation();
        var result = resultConverter(queryResult);
        _logger.LogOperationEnded($"Ended with result: {result}", caller: caller);
        return result;
    }
}
