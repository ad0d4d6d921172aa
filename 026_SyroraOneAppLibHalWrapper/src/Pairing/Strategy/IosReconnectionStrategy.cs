/*
 * iOS reconnection logic. Only ports that are both in the cached session and BLE-connected, and
 * not already connected in the HAL session, are tried. Direct detection runs on those ports. A
 * single detected group is returned as is. When several groups are found, the cached session is
 * loaded and the first group after merging is returned. If nothing is detected, the result is
 * null.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Sensors;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;

public sealed class IosReconnectionStrategy : ReconnectionStrategyBase
{
    private readonly IAppLogger<IosReconnectionStrategy> _logger;

    public IosReconnectionStrategy(
        IHiCommandExecutor executor,
        ISessionStateTracker sessionStateTracker,
        IAppLogger<IosReconnectionStrategy> logger,
        IPairingManager pairingManager,
        IPerformanceMeasurementService performanceMeasurementService
    ) : base(executor, pairingManager, logger, sessionStateTracker, performanceMeasurementService)
    {
        _logger = logger;
    }

    public override async Task<InstrumentsGroup?> DetectInstrumentsAsync(string[] knownPorts, CancellationToken cancellationToken)
    {
        // An empty port list returns null without recording a measurement step or sending a
        // detection command.
        if (knownPorts.Length == 0)
        {
            return null;
        }

        _performanceMeasurementService.ContinueMeasurement(
                ConnectivityPerformanceSensor.SensorName,
                ConnectivityPerformanceSensor.SensorId)
            ?.RecordStep("Selected port(s) are connected in Bluetooth");

        var detectedInstrumentGroups = (
            await DirectDetectAsync(knownPorts, cancellationToken)
        )?.ToList();

        // A single group is accepted without reading the cache at all.
        if (detectedInstrumentGroups is not null && detectedInstrumentGroups.Count == 1)
        {
            return detectedInstrumentGroups.Single();
        }

        if (detectedInstrumentGroups is not null && detectedInstrumentGroups.Count > 0)
        {
            // The cache is loaded only when there are several groups to reconcile; it may be null.
            var cachedInstrumentsGroup = await _pairingManager.LoadSessionFromCacheAsync();
            return TryMergeMultipleDetectedGroups(detectedInstrumentGroups, cachedInstrumentsGroup).FirstOrDefault();
        }

        // This line is reached when detection returned null or an empty list.
        _logger.Debug("Cannot detect any hearing instruments.");
        return null;
    }

    protected override string[] GetKnownPorts(
        string[]? bleConnectedDevicesPorts,
        InstrumentsGroup? cachedInstrumentsGroup
    )
    {
        // Both inputs are required. Unlike the Android rule, there is no fallback to cached ports
        // when the BLE list is null.
        if (bleConnectedDevicesPorts is not null && cachedInstrumentsGroup is not null)
        {
            var cachedInstrumentHiPorts = cachedInstrumentsGroup.GetHiPorts();
            var halConnectedInstruments = _sessionStateTracker.CurrentState.GetConnectedInstruments();
            // For example, cached ports [L,R], BLE ports [R,X] and nothing connected in the HAL
            // give [R]. The order follows the cached ports.
            return cachedInstrumentHiPorts.Intersect(bleConnectedDevicesPorts)
                                          .Where(x => halConnectedInstruments.All(c => c.Port != x))
                                          .Select(x => x)
                                          .ToArray();
        }

        return Array.Empty<string>();
    }
}
