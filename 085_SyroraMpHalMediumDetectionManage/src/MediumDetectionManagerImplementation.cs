/*
 * Bridges the medium service's callback-based detection, availability monitoring and upgrades to
 * session-tagged events. Each call wraps the session id in a SessionCallbacks object and hands it
 * to the service. When the service calls back, that object raises the matching manager event with
 * the session id attached. Running detections are kept per session as cancellation sources, so
 * AbortDetectionAsync and Dispose can cancel them. Monitors are kept per session so that stopping
 * passes the service the same callbacks object that starting registered.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.MediumDetectionManager;

/// <summary>
/// Runs medium detection, monitoring and upgrades of the medium service per client session and
/// raises their callbacks as events carrying the session id.
/// </summary>
public sealed class MediumDetectionManagerImplementation : IMediumDetectionManager
{
    private readonly MediumService.IMediumDetection mediumDetection;
    /// <summary>
    /// Holds one entry per running detection, keyed by session id; the entry is removed in
    /// DetectMediumsAsync's finally block when that detection ends.
    /// </summary>
    private readonly ConcurrentDictionary<string, CancellationTokenSource> detections = new();
    /// <summary>
    /// Stores the exact callbacks instance given to StartMonitoringAvailableMediums, because
    /// StopMonitoringAvailableMediums must pass that same object back to the service rather than a
    /// new one.
    /// </summary>
    private readonly ConcurrentDictionary<string, SessionCallbacks> monitors = new();

    public MediumDetectionManagerImplementation(MediumService.IMediumDetection mediumDetection)
    {
        this.mediumDetection = mediumDetection ?? throw new ArgumentNullException(nameof(mediumDetection));
    }

    public event EventHandler<MediumAvailabilityChangedEventArgs> MediumAvailabilityChanged;
    public event EventHandler<MediumDetectErrorEventArgs> DetectError;
    public event EventHandler<MediumDetectStatusChangedEventArgs> DetectStatusChanged;
    public event EventHandler<MediumDetectedEventArgs> MediumDetected;
    public event EventHandler<UpgradeStatusChangedEventArgs> UpgradeStatusChanged;
    public event EventHandler<UpgradeErrorEventArgs> UpgradeError;

    public async Task DetectMediumsAsync(string sessionId, DetectionScanMethod detectionScanMethod, params string[] mediums)
    {
        var cancellationTokenSource = new CancellationTokenSource();
        // A second detection for a session that is already detecting is rejected. The source
        // created above was never stored, so it is disposed here.
        if (!detections.TryAdd(sessionId, cancellationTokenSource))
        {
            cancellationTokenSource.Dispose();
            throw new InvalidOperationException($"A medium detection is already running for session {sessionId}.");
        }

        try
        {
            // The scan method is converted by its numeric value, not its name. The service
            // receives the whole source, not only its token.
            await mediumDetection.DetectMediumsAsync(new SessionCallbacks(this, sessionId), (ScanMethod)detectionScanMethod, cancellationTokenSource, mediums).ConfigureAwait(false);
        }
        finally
        {
            // Runs whether the detection completes, throws or is cancelled, so the session can
            // start another detection. The entry is removed before the source is disposed.
            detections.TryRemove(sessionId, out _);
            cancellationTokenSource.Dispose();
        }
    }

    /// <summary>
    /// Does nothing for a session with no running detection. It only signals cancellation; the
    /// DetectMediumsAsync task ends once the service observes it.
    /// </summary>
    public Task AbortDetectionAsync(string sessionId)
    {
        if (detections.TryGetValue(sessionId, out var cancellationTokenSource))
        {
            cancellationTokenSource.Cancel();
        }

        return Task.CompletedTask;
    }

    public Task UpgradeMediumAsync(string sessionId, ProgrammingMedium programmingMedium)
    {
        if (programmingMedium == null)
        {
            throw new ArgumentNullException(nameof(programmingMedium));
        }

        // Upgrades are not tracked per session, so they cannot be aborted here. Each call gets
        // fresh callbacks and only the medium's connection string.
        return mediumDetection.UpgradeMediumAsync(new SessionCallbacks(this, sessionId), programmingMedium.ConnectionString);
    }

    public void StartMonitoringAvailableMediums(string sessionId)
    {
        var callbacks = new SessionCallbacks(this, sessionId);
        // A repeated start for a session that is already monitored does nothing, and the new
        // callbacks object is dropped.
        if (monitors.TryAdd(sessionId, callbacks))
        {
            mediumDetection.StartMonitoringAvailableMediums(callbacks);
        }
    }

    public void StopMonitoringAvailableMediums(string sessionId)
    {
        // Stopping a session that is not monitored is a no-op.
        if (monitors.TryRemove(sessionId, out var callbacks))
        {
            mediumDetection.StopMonitoringAvailableMediums(callbacks);
        }
    }

    public void Dispose()
    {
        // Each monitor is stopped through StopMonitoringAvailableMediums, which also removes its
        // entry. Running detections are only cancelled; their sources are disposed by the finally
        // block in DetectMediumsAsync.
        foreach (var sessionId in monitors.Keys)
        {
            StopMonitoringAvailableMediums(sessionId);
        }

        foreach (var cancellationTokenSource in detections.Values)
        {
            cancellationTokenSource.Cancel();
        }
    }

    private static ProgrammingMedium Convert(MediumService.ProgrammingMedium medium) => new ProgrammingMedium
    {
        Name = medium.Name,
        MediumType = medium.MediumType,
        AvailabilityStatus = medium.AvailabilityStatus,
        SupportsWirelessProgramming = medium.SupportsWirelessProgramming,
        SupportsWiredProgramming = medium.SupportsWiredProgramming,
        ConnectionString = medium.ConnectionString,
        MediumProperties = medium.MediumProperties,
        CanBeUpgraded = medium.CanBeUpgraded,
        AvailableFirmwareVersion = medium.AvailableFirmwareVersion,
        FirmwareVersion = medium.FirmwareVersion
    };

    /// <summary>
    /// The medium service's callbacks for one session.
    /// </summary>
    private sealed class SessionCallbacks(MediumDetectionManagerImplementation manager, string sessionId)
        : IMediumDetectionCallbackHandler, IMediumAvailabilityCallbackHandler, IMediumUpgradeCallbackHandler
    {
        public void MediumDetected(string name, string mediumType, bool supportsWirelessProgramming, bool supportsWiredProgramming, string connectionString, IDictionary<string, string> mediumProperties)
        {
            // The detection callback does not supply upgrade or firmware data, so CanBeUpgraded
            // and both firmware versions keep their defaults, and availability is set to true.
            var medium = new ProgrammingMedium
            {
                Name = name,
                MediumType = mediumType,
                AvailabilityStatus = true,
                SupportsWirelessProgramming = supportsWirelessProgramming,
                SupportsWiredProgramming = supportsWiredProgramming,
                ConnectionString = connectionString,
                MediumProperties = mediumProperties
            };
            // If nothing is subscribed, the callback is dropped.
            manager.MediumDetected?.Invoke(manager, new MediumDetectedEventArgs(sessionId, medium));
        }

        /// <summary>
        /// The status is mapped by name, so every service status name must also exist in the
        /// manager's enum. Otherwise Enum.Parse throws inside the service's callback.
        /// </summary>
        public void DetectStatusChanged(MediumService.MediumDetectStatus status) =>
            manager.DetectStatusChanged?.Invoke(manager, new MediumDetectStatusChangedEventArgs(sessionId, Enum.Parse<MediumDetectStatus>(status.ToString())));

        public void DetectError(string errorId, string message) =>
            manager.DetectError?.Invoke(manager, new MediumDetectErrorEventArgs(sessionId, errorId, message));

        /// <summary>
        /// Unlike MediumDetected, the service's own availability status and firmware data are
        /// carried over through Convert.
        /// </summary>
        public void AvailabilityChanged(MediumService.ProgrammingMedium medium) =>
            manager.MediumAvailabilityChanged?.Invoke(manager, new MediumAvailabilityChangedEventArgs(sessionId, Convert(medium)));

        public void UpgradeError(string errorId, string message) =>
            manager.UpgradeError?.Invoke(manager, new UpgradeErrorEventArgs(sessionId, errorId, message));

        /// <summary>
        /// The NoahLink Wireless upgrades report their progress as Loading (Started's progress) and their end as
        /// Loaded (Completed).
        /// </summary>
        public void UpgradeStatusChanged(MediumService.UpgradeStatus status, int progress) =>
            manager.UpgradeStatusChanged?.Invoke(manager, new UpgradeStatusChangedEventArgs(sessionId, status switch
            {
                MediumService.UpgradeStatus.Started or MediumService.UpgradeStatus.Loading => UpgradeStatus.Started,
                MediumService.UpgradeStatus.Completed or MediumService.UpgradeStatus.Loaded => UpgradeStatus.Completed,
                MediumService.UpgradeStatus.Failed => UpgradeStatus.Failed,
                _ => throw new ArgumentOutOfRangeException(nameof(status), status, null)
            }, progress));
    }
}
