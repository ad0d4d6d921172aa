/*
 * Android reconnection logic. The first step picks which ports to try: cached instrument ports
 * that the HAL session does not already report as connected, narrowed to the BLE-connected ports
 * when there are any. The second step runs direct detection on those ports and picks one detected
 * group using the cached session. A group counts as a match when its left or right serial number
 * equals the cached one on the same side. With no cache, the first group is used.
 */
using System.Diagnostics.CodeAnalysis;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Sensors;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Commands;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;

public sealed class AndroidReconnectionStrategy : ReconnectionStrategyBase
{
    /// <summary>
    /// Kept here as well as being passed to the base, so this class can log through its own typed
    /// logger.
    /// </summary>
    private readonly IAppLogger<AndroidReconnectionStrategy> _logger;

    public AndroidReconnectionStrategy(
        IHiCommandExecutor executor,
        ISessionStateTracker sessionStateTracker,
        IAppLogger<AndroidReconnectionStrategy> logger,
        IPairingManager pairingManager,
        IPerformanceMeasurementService performanceMeasurementService
    ) : base(executor, pairingManager, logger, sessionStateTracker, performanceMeasurementService)
    {
        _logger = logger;
    }

    public override async Task<InstrumentsGroup?> DetectInstrumentsAsync(string[] knownPorts, CancellationToken cancellationToken)
    {
        // An empty port list returns null at once, before any performance step is recorded or any
        // detection command is sent.
        if (knownPorts.Length == 0)
        {
            return null;
        }

        // ContinueMeasurement can return null, so the step is recorded only when a connectivity
        // measurement is in progress.
        _performanceMeasurementService.ContinueMeasurement(
                ConnectivityPerformanceSensor.SensorName,
                ConnectivityPerformanceSensor.SensorId)
            ?.RecordStep("Selected port(s) are connected in Bluetooth");

        _logger.Debug("Starting detection for ports: {KnownPorts}", string.Join(',', knownPorts));

        var detectedInstrumentGroups = await DirectDetectAsync(knownPorts, cancellationToken);
        // A null detection result ends the call here, so the session cache is never read.
        if (detectedInstrumentGroups is null)
        {
            return null;
        }

        return await SelectDetectedInstrumentGroupFromCache(detectedInstrumentGroups);
    }

    private async Task<InstrumentsGroup?> SelectDetectedInstrumentGroupFromCache(
        IEnumerable<InstrumentsGroup> detectedInstruments
    )
    {
        // The cache is loaded once and used both for merging and for matching.
        var cachedInstrumentsGroup = await _pairingManager.LoadSessionFromCacheAsync();
        var detectedInstrumentGroups = TryMergeMultipleDetectedGroups(detectedInstruments, cachedInstrumentsGroup).ToList();

        if (cachedInstrumentsGroup is null)
        {
            // With no cached session, the first group is returned, or null when nothing is left
            // after merging.
            return detectedInstrumentGroups.FirstOrDefault();
        }

        return FindInstrumentsGroupBySerialNumber(detectedInstrumentGroups, cachedInstrumentsGroup);
    }

    private InstrumentsGroup? FindInstrumentsGroupBySerialNumber(
        IEnumerable<InstrumentsGroup> detectedInstruments,
        InstrumentsGroup cachedInstrumentsGroup
    )
    {
        // The first group whose left matches the cached left, or whose right matches the cached
        // right, is returned. Sides are never crossed. If groups were detected but none match the
        // cache, the result is null.
        return detectedInstruments.FirstOrDefault(
            x => IsCachedInstrumentDetected(x?.Left, cachedInstrumentsGroup?.Left)
                 || IsCachedInstrumentDetected(x?.Right, cachedInstrumentsGroup?.Right)
        );
    }

    private bool IsCachedInstrumentDetected(
        IHearingInstrument? hearingInstrument,
        IHearingInstrument? cachedHearingInstrument
    )
    {
        // A side that is missing in either group counts as no match, so GetSerialNumber is only
        // called on non-null instruments.
        return cachedHearingInstrument is not null
               && hearingInstrument is not null
               && hearingInstrument.GetSerialNumber().Equals(cachedHearingInstrument.GetSerialNumber());
    }

    protected override string[] GetKnownPorts(
        string[]? bleConnectedDevicesPorts,
        [NotNullWhen(true)] InstrumentsGroup? cachedInstrumentsGroup
    )
    {
        var knownPorts = bleConnectedDevicesPorts;
        var halConnectedInstruments = _sessionStateTracker.CurrentState.GetConnectedInstruments();

        // For example, BLE ports [A,B,C], cached ports [A,B] and HAL-connected A give [B]. The
        // order follows the BLE port list.
        if (cachedInstrumentsGroup is not null && cachedInstrumentsGroup.HasAnyHi && knownPorts?.Length > 0)
        {
            return knownPorts.Intersect(
                                 cachedInstrumentsGroup.GetHearingInstruments()
                                     .Where(x => halConnectedInstruments.All(c => c.Port != x.Port))
                                     .Select(x => x.Port)
                             )
                             .ToArray();
        }

        // This branch is reached when the cache exists but the BLE list is null or empty, or
        // HasAnyHi is false. The cached ports are then used without any BLE filtering.
        if (cachedInstrumentsGroup is not null)
        {
            return cachedInstrumentsGroup.GetHearingInstruments()
                                         .Where(x => halConnectedInstruments.All(c => c.Port != x.Port))
                                         .Select(x => x.Port)
                                         .ToArray();
        }


        // With no cache, the empty array makes DetectInstrumentsAsync return null.
        return Array.Empty<string>();
    }
}
