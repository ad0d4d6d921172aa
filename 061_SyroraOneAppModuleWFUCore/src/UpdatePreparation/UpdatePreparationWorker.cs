/*
 * Prepares the data needed to update one hearing instrument and returns it with the instrument's
 * side. An instrument not yet in update state, with availability content, takes the new-update
 * path: consent, availability for its side, download, release package install, then save to the
 * repository. An instrument already in update state takes recovery instead. Recovery reloads saved
 * update data and requires backed-up fitting data, possibly after a 15 second delay. Steps are
 * recorded on a performance sensor started for each call.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Pcs.Contracts;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Module.WFU.Core.Navigation.Context;
using Syrora.OneApp.Module.WFU.Core.Networking;
using Syrora.OneApp.Module.WFU.Core.Networking.Request;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;
using Syrora.OneApp.Module.WFU.Core.UpdateDataCache;
using ReactiveUI;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;

namespace Syrora.OneApp.Module.WFU.Core.UpdatePreparation;

public class UpdatePreparationWorker : IUpdatePreparationWorker
{
    private readonly INetworkRequestBuilder _networkRequestBuilder;
    private readonly IFirmwareUpdateService _firmwareUpdateService;
    private readonly IReleasePackageInstaller _releasePackageInstaller;
    private readonly IUpdateDataRepository _updateDataRepository;
    private readonly IFittingDataBackupRepository _fittingDataBackupRepository;
    private readonly IPerformanceMeasurementService _performanceMeasurementService;

    public UpdatePreparationWorker(INetworkRequestBuilder networkRequestBuilder,
        IFirmwareUpdateService firmwareUpdateService,
        IReleasePackageInstaller releasePackageInstaller,
        IUpdateDataRepository updateDataRepository,
        IFittingDataBackupRepository fittingDataBackupRepository,
        IPerformanceMeasurementService performanceMeasurementService)
    {
        _networkRequestBuilder = networkRequestBuilder;
        _firmwareUpdateService = firmwareUpdateService;
        _releasePackageInstaller = releasePackageInstaller;
        _updateDataRepository = updateDataRepository;
        _fittingDataBackupRepository = fittingDataBackupRepository;
        _performanceMeasurementService = performanceMeasurementService;
    }

    /// <summary>
    /// An instrument in update state takes recovery even when content is present. One not in update
    /// state needs content for the new-update path. Any other case gets a completed null result.
    /// </summary>
    public async Task<(Side, HiUpdateData?)> PrepareUpdateAsync(IHearingInstrument instrument,
        AvailabilityContent? availabilityContent,
        CancellationToken token)
    {
        var performanceSensor = _performanceMeasurementService.StartMeasurement("Tech.WFU.PrepareUpdate");

        Task<HiUpdateData?> preparationTask;
        if (instrument is { } && !instrument.IsInUpdateState() && availabilityContent is { })
        {
            preparationTask = PrepareNewUpdateAsync(instrument, availabilityContent, token, performanceSensor);
        }
        else if (instrument is { } && instrument.IsInUpdateState())
        {
            preparationTask = PrepareUpdateRecoveryAsync(instrument, token, performanceSensor);
        }
        else
        {
            preparationTask = Task.FromResult<HiUpdateData?>(null);
        }

        var side = instrument.Side;
        var result = await preparationTask;
        
        return (side, result);
    }

    private async Task<HiUpdateData?> PrepareNewUpdateAsync(IHearingInstrument hearingInstrument,
        AvailabilityContent content,
        CancellationToken token,
        IPerformanceSensor? performanceSensor)
    {
        // Each check throws OperationCanceledException, so a cancelled preparation ends with an
        // exception, not with null.
        token.ThrowIfCancellationRequested();
        // Each failing step below finishes the sensor and returns null, so data is returned only
        // after a successful save.
        var userConsentRegistered = await RegisterUserConsentAsync(hearingInstrument);
        performanceSensor?.RecordStep("Consent registered");
        if (!userConsentRegistered)
        {
            performanceSensor?.Finish();
            return null;
        }

        token.ThrowIfCancellationRequested();
        var updateAvailable = content.GetBySide(hearingInstrument.Side);
        performanceSensor?.RecordStep("Update available");
        if (updateAvailable == null)
        {
            performanceSensor?.Finish();
            return null;
        }

        token.ThrowIfCancellationRequested();
        var packageDownload =
            await _firmwareUpdateService.DownloadUpdatePackageAsync(updateAvailable.ContentUrl);
        performanceSensor?.RecordStep("Package downloaded");
        if (packageDownload is null)
        {
            performanceSensor?.Finish();
            return null;
        }

        token.ThrowIfCancellationRequested();
        var isReleasePackageInstalled = await _releasePackageInstaller.EnsureReleasePackageInstalled(hearingInstrument);
        performanceSensor?.RecordStep("Release package installed");
        if (!isReleasePackageInstalled)
        {
            performanceSensor?.Finish();
            return null;
        }

        token.ThrowIfCancellationRequested();

        var updateData = new HiUpdateData(packageDownload,
            updateAvailable,
            hearingInstrument.IdentificationData.SerialNumber);
        // A failed save yields null even though the package was downloaded.
        var saveResult = await _updateDataRepository.TrySaveUpdateDataAsync(updateData);

        token.ThrowIfCancellationRequested();
        performanceSensor?.RecordStep("Update finished");
        performanceSensor?.Finish();

        return saveResult
            ? updateData
            : null;
    }
    
    /// <summary>
    /// Consent already recorded locally skips the network call. Otherwise the service registers it,
    /// and only a successful registration is stored, so a refusal is asked again on the next
    /// preparation.
    /// </summary>
    private async Task<bool> RegisterUserConsentAsync(IHearingInstrument hearingInstrument)
    {
        var serialNumber = hearingInstrument.GetSerialNumber();
        if (await _updateDataRepository.IsConsentStoredAsync(serialNumber))
        {
            return true;
        }

        var request = _networkRequestBuilder.CreateWfuConsentRequest(
            hearingInstrument.IdentificationData,
            hearingInstrument.FirmwareData
        );

        var wfuConsentApplied = await _firmwareUpdateService.RegisterWfuConsent(request);

        if (wfuConsentApplied)
        {
            await _updateDataRepository.StoreUpdateConsentAsync(serialNumber);
            return true;
        }

        return false;
    }

    private async Task<HiUpdateData?> PrepareUpdateRecoveryAsync(IHearingInstrument hearingInstrument,
        CancellationToken token,
        IPerformanceSensor? performanceSensor)
    {
        // The recovery task starts before the wait, so it runs alongside the optional delay.
        // WhenAll returns only when both have finished, and rethrows if either failed. Result does
        // not block, because the task has already completed.
        var recoveryData = PrepareRecoveryDataAsync(hearingInstrument, token, performanceSensor);
        await Task.WhenAll([DelayPreparation(hearingInstrument, token), recoveryData]);

        return recoveryData.Result;
    }

    private async Task<HiUpdateData?> PrepareRecoveryDataAsync(IHearingInstrument hearingInstrument,
        CancellationToken token,
        IPerformanceSensor? performanceSensor)
    {
        token.ThrowIfCancellationRequested();
        
        var updateToken = hearingInstrument.FirmwareData.UpdateToken!.Value;
        var serialNumber = hearingInstrument.GetSerialNumber();

        var updateData = await _updateDataRepository.TryGetUpdateDataAsync(serialNumber);
        if (updateData is null)
        {
            performanceSensor?.Finish();
            return null;
        }

        token.ThrowIfCancellationRequested();
        
        // Recovery data is returned only when fitting data was backed up for this serial number
        // and the instrument's update token.
        var fittingDataAvailable =
            await _fittingDataBackupRepository.HasStoredFittingData(serialNumber, updateToken);

        performanceSensor?.RecordStep("Update recovery finished");
        performanceSensor?.Finish();

        return fittingDataAvailable
            ? updateData
            : null;
    }

    /// <summary>
    /// Waits 15 seconds on the ReactiveUI task pool scheduler, but only while a previous update is
    /// running. The timer emits once and completes, and cancelling the token cancels the returned
    /// task.
    /// </summary>
    private static Task DelayPreparation(IHearingInstrument hi,
        CancellationToken token)
    {
        if (!hi.IsPreviousUpdateRunning())
        {
            return Task.CompletedTask;
        }

       return Observable.Timer(TimeSpan.FromSeconds(15), RxApp.TaskpoolScheduler).ToTask(token);
    }
}
