/*
 * Logs changes of the hearing-instrument volume-persistence setting, both when the app asks for it
 * and when hearing-instrument change events arrive. Start subscribes to the change detector. Each
 * change type is mapped to a trigger and paired with the latest persistence flag, then handed to
 * SendLog. SendLog writes the event only while persistence is available. Dispose ends that
 * subscription.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using System;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.HearingAids.Core.HIVolumePersistency;

public sealed class HIVolumePersistencyLogger : IHIVolumePersistencyLogger, IAppReadyService
{
    private readonly IVolumePersistencyManager _volumePersistencyManager;
    private readonly IRemoteControlEventLogger _eventLogger;
    private readonly IHiChangeDetector _hiChangeDetector;
    private IDisposable? _subscription;

    public  HIVolumePersistencyLogger(IVolumePersistencyManager volumePersistencyManager, IRemoteControlEventLogger eventLogger, IHiChangeDetector hiChangeDetector)
    {
        _volumePersistencyManager = volumePersistencyManager;
        _eventLogger = eventLogger;
        _hiChangeDetector = hiChangeDetector;
    }

    /// <summary>
    /// Availability is checked on each call rather than once, so an event raised while persistence
    /// is unavailable is dropped without any log or error.
    /// </summary>
    public void SendLog(bool isEnabled, PersistentVolumeControlChangedTriggeredBy triggerSource)
    {
        if (_volumePersistencyManager.IsHiPersistenceAvailable())
            _eventLogger.LogPersistentVolumeControlChangedEvent(isEnabled, triggerSource);
    }

    /// <summary>
    /// Nothing is logged for instrument changes until this runs; Dispose before Start does nothing
    /// because the subscription is still null.
    /// </summary>
    public void Start() =>
        _subscription = SubscribeToReadStatus();
    
    public void Dispose() =>
        _subscription?.Dispose();

    /// <summary>
    /// WithValue turns the nullable trigger into a plain value, since SendLog takes a non-nullable
    /// trigger. WithLatestFrom emits only when the change detector emits, and only after
    /// PersistencyStream has produced a value, so earlier changes are not logged. In the tuple,
    /// Item1 is the trigger and Item2 is the current persistence flag.
    /// </summary>
    private IDisposable SubscribeToReadStatus() =>
        _hiChangeDetector
            .Select(MapToLogChangeType)
            .WithValue()
            .WithLatestFrom(_volumePersistencyManager.PersistencyStream)
            .Subscribe(data => SendLog(data.Item2, data.Item1));

    /// <summary>
    /// Only new-pairing and new-fitting changes have a trigger. Every other change type maps to null.
    /// </summary>
    private static PersistentVolumeControlChangedTriggeredBy? MapToLogChangeType(HiChangeType hiChangeType) =>
        hiChangeType switch
        {
            HiChangeType.NewPairing => PersistentVolumeControlChangedTriggeredBy.HIPairedWithApp,
            HiChangeType.NewFitting => PersistentVolumeControlChangedTriggeredBy.HIRefitted,
            _ => null
        };
}
