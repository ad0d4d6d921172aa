/*
 * Works out the display mode of the left and right hearing-instrument indicators during a remote
 * visit. It combines per-side states from the cloud programming session and from
 * hearing-instrument connection events with two global conditions: whether the HCP connection is
 * up and whether a BluetoothOff app message is present. Initialize subscribes to these sources,
 * and each handler updates shared fields and then calls UpdateHiStatuses, which pushes one result
 * into two behavior subjects. Dispose resets both indicators to Disabled and drops the
 * subscriptions.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;
// using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.SessionAggregator; (unresolvable, unused)
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.LogPoints.Contracts;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.HearingAidsStatus;
// using Syrora.OneApp.Module.RemoteAssistance.Core.Factories; (unresolvable, unused)
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.AudiologistConnectionStatus;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.SelectedHearingInstruments;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using DynamicData;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.HiIndicators;

internal class HiIndicatorsManager : IHiIndicatorsManager, IDisposable
{
  /// <summary>
  /// Starting as Disabled means anyone subscribing before Initialize, or before any event arrives,
  /// gets Disabled at once. A late subscriber gets the latest value.
  /// </summary>
  private readonly ISubject<HIStatusIndicatorMode> _leftStateSubject = new BehaviorSubject<HIStatusIndicatorMode>(HIStatusIndicatorMode.Disabled);
  private readonly ISubject<HIStatusIndicatorMode> _rightStateSubject = new BehaviorSubject<HIStatusIndicatorMode>(HIStatusIndicatorMode.Disabled);

  private readonly ICloudCommunicationTracker<SelectedHearingInstrumentsEventData> _cloudHiSessionTracker;
  private readonly IConnectionMonitor _cloudHiConnectionTracker;
  private readonly ISessionStateTracker _sessionStateTracker;
  private readonly ICloudCommunicationTracker<AudiologistConnectionEventData> _connectionStatusTracker;
  private readonly IAppMessagingCenter _appMessagingCenter;
  private readonly IAppLogger<HiIndicatorsManager> _logger;

  /// <summary>
  /// _hasConnectionWithHcp starts false and is set true only at the end of Initialize.
  /// </summary>
  private bool _isInitialized;
  private bool _hasConnectionWithHcp;
  private bool _isBluetoothTurnedOff;

  /// <summary>
  /// These hold the last per-side mode from either cloud source. A mapping that returns null leaves
  /// the stored value as it was.
  /// </summary>
  private HIStatusIndicatorMode _leftStatusByCloud = HIStatusIndicatorMode.Disabled;
  private HIStatusIndicatorMode _rightStatusByCloud = HIStatusIndicatorMode.Disabled;

  private IDisposable? _cloudHiSessionSubscription;
  private IDisposable? _cloudHiConnectionSubscription;
  private IDisposable? _bluetoothStateSubscription;
  private IDisposable? _hcpLostConnection;
  private IDisposable? _hcpRegainedConnection;

  public HiIndicatorsManager(ICloudCommunicationTracker<SelectedHearingInstrumentsEventData> cloudHiSessionTracker,
    ICloudCommunicationTracker<AudiologistConnectionEventData> connectionStatusTracker,
    IConnectionMonitor cloudHiConnectionTracker,
    ISessionStateTracker sessionStateTracker,
    IAppMessagingCenter appMessagingCenter,
    IAppLogger<HiIndicatorsManager> logger)
  {
    _cloudHiSessionTracker = cloudHiSessionTracker;
    _cloudHiConnectionTracker = cloudHiConnectionTracker;
    _sessionStateTracker = sessionStateTracker;
    _connectionStatusTracker = connectionStatusTracker;

    _appMessagingCenter = appMessagingCenter;
    _logger = logger;
  }

  /// <summary>
  /// DistinctUntilChanged applies per subscriber, so repeated identical values from
  /// UpdateHiStatuses (for example Disabled twice) reach each subscriber only once.
  /// </summary>
  public IObservable<HIStatusIndicatorMode> LeftStatus => _leftStateSubject.DistinctUntilChanged().AsObservable();
  public IObservable<HIStatusIndicatorMode> RightStatus => _rightStateSubject.DistinctUntilChanged().AsObservable();

  public void Initialize()
  {
    // A second call does nothing. Dispose clears this flag, so a later Initialize subscribes
    // again.
    if (_isInitialized)
    {
      return;
    }

    _cloudHiSessionSubscription = _cloudHiSessionTracker.Subscribe(OnCloudHiSessionStatusChanged);
    _cloudHiConnectionSubscription = _cloudHiConnectionTracker.Subscribe(OnCloudHiConnectionStatusChanged);

    // Only change sets that touch BluetoothOff messages pass the filter. The bool is then read
    // back from the messaging center instead of from the change, so adding and removing the
    // message both yield the current presence.
    _bluetoothStateSubscription = _appMessagingCenter.AllMessages
      .Connect()
      .Filter(message => message.Id == AppMessageId.BluetoothOff)
      .Select(_ => _appMessagingCenter.HasMessageWithId(AppMessageId.BluetoothOff))
      .ObserveOn(RxApp.MainThreadScheduler)
      .Subscribe(OnBluetoothStateChanged);

    // Disconnecting, disconnected and reconnecting all count as lost. The observation moves to the
    // main scheduler, so these field writes and emissions happen there.
    _hcpLostConnection = _connectionStatusTracker
      .Where(status => status is AudiologistDisconnecting or AudiologistDisconnected or AudiologistReconnecting)
      .ObserveOn(RxApp.MainThreadScheduler)
      .Subscribe(_ =>
      {
        _hasConnectionWithHcp = false;
        UpdateHiStatuses();
      });

    _hcpRegainedConnection = _connectionStatusTracker
      .Where(x => x is AudiologistConnected)
      .ObserveOn(RxApp.MainThreadScheduler)
      .Subscribe(_ =>
      {
        _hasConnectionWithHcp = true;
        UpdateHiStatuses();
      });

    _isInitialized = true;
    // From here on the HCP connection is treated as present until one of the lost states arrives.
    _hasConnectionWithHcp = true;
  }

  public void Dispose()
  {
    // Disabled is pushed before unsubscribing, so current subscribers see both indicators off. The
    // subjects are not completed.
    _leftStateSubject.OnNext(HIStatusIndicatorMode.Disabled);
    _rightStateSubject.OnNext(HIStatusIndicatorMode.Disabled);
    _bluetoothStateSubscription?.Dispose();
    _cloudHiSessionSubscription?.Dispose();
    _cloudHiConnectionSubscription?.Dispose();
    _hcpLostConnection?.Dispose();
    _hcpRegainedConnection?.Dispose();

    _isInitialized = false;
  }

  /// <summary>
  /// The checks run in priority order: both cloud sides Disabled, then no HCP connection, then
  /// Bluetooth off, then the cloud modes themselves. For example, left Success, right Disabled, HCP
  /// connected and Bluetooth off gives Error on both sides. If both sides are Disabled and
  /// Bluetooth is off, the result stays Disabled, not Error.
  /// </summary>
  private void UpdateHiStatuses()
  {
    _logger.LogOperationStarted($"Bluetooth is off: {_isBluetoothTurnedOff}. \t HCP connection: {_hasConnectionWithHcp}");
    
    if (_leftStatusByCloud == HIStatusIndicatorMode.Disabled && _rightStatusByCloud == HIStatusIndicatorMode.Disabled)
    {
      _leftStateSubject.OnNext(_leftStatusByCloud);
      _rightStateSubject.OnNext(_rightStatusByCloud);
    }
    else if (!_hasConnectionWithHcp)
    {
      _leftStateSubject.OnNext(HIStatusIndicatorMode.Disabled);
      _rightStateSubject.OnNext(HIStatusIndicatorMode.Disabled);
    }
    else if (_isBluetoothTurnedOff)
    {
      _leftStateSubject.OnNext(HIStatusIndicatorMode.Error);
      _rightStateSubject.OnNext(HIStatusIndicatorMode.Error);
    }
    else
    {
      _leftStateSubject.OnNext(_leftStatusByCloud);
      _rightStateSubject.OnNext(_rightStatusByCloud);
    }

    _logger.LogOperationSucceeded();
  }

  private void OnBluetoothStateChanged(bool isBluetoothOff)
  {
    _isBluetoothTurnedOff = isBluetoothOff;
    UpdateHiStatuses();
  }

  private void OnCloudHiSessionStatusChanged(SelectedHearingInstrumentsEventData eventData)
  {
    // Other event subtypes, and status events whose ConnectionStatus is null, are ignored without
    // a recompute.
    if (eventData is not SelectedHearingInstrumentsStatusesEventData { ConnectionStatus: not null } statusesEventData)
    {
      return;
    }

    // An unmapped programming state returns null, so that side keeps its previous mode. A single
    // event updates both sides.
    _leftStatusByCloud = MapCloudProgrammingStateToIndicatorMode(statusesEventData.ConnectionStatus.LeftConnectionStatus) ?? _leftStatusByCloud;
    _rightStatusByCloud = MapCloudProgrammingStateToIndicatorMode(statusesEventData.ConnectionStatus.RightConnectionStatus) ?? _rightStatusByCloud;

    UpdateHiStatuses();
  }

  private void OnCloudHiConnectionStatusChanged(HiConnectionEventBase connectionEventBase)
  {
    // The event's port is matched against the instruments selected in the current session state.
    // If it matches neither side, or a side is null, no mode changes but the indicators are still
    // recomputed. If both sides share a port, only the left side is updated.
    var selectedHears = _sessionStateTracker.CurrentState.SelectedHearingInstruments;

    if (connectionEventBase.Port == selectedHears.Left?.Port)
    {
      _leftStatusByCloud = MapCloudHiConnectionStateToIndicatorMode(connectionEventBase) ?? _leftStatusByCloud;
    }
    else if (connectionEventBase.Port == selectedHears.Right?.Port)
    {
      _rightStatusByCloud = MapCloudHiConnectionStateToIndicatorMode(connectionEventBase) ?? _rightStatusByCloud;
    }

    UpdateHiStatuses();
  }
  
  /// <summary>
  /// Connecting and Disconnecting both map to WarningBlinking. NotDetected and Disconnected both
  /// map to Disabled. Any state not listed yields null.
  /// </summary>
  private static HIStatusIndicatorMode? MapCloudProgrammingStateToIndicatorMode(Services.Shared.Cloud.Contracts.HearingInstruments.HearingInstrumentProgrammingState programmingState)
  {
    return programmingState switch
    {
      Services.Shared.Cloud.Contracts.HearingInstruments.HearingInstrumentProgrammingState.Connected => HIStatusIndicatorMode.Success,
      Services.Shared.Cloud.Contracts.HearingInstruments.HearingInstrumentProgrammingState.Connecting => HIStatusIndicatorMode.WarningBlinking,

      Services.Shared.Cloud.Contracts.HearingInstruments.HearingInstrumentProgrammingState.NotDetected => HIStatusIndicatorMode.Disabled,

      Services.Shared.Cloud.Contracts.HearingInstruments.HearingInstrumentProgrammingState.Uploading or 
        Services.Shared.Cloud.Contracts.HearingInstruments.HearingInstrumentProgrammingState.Syncing => HIStatusIndicatorMode.SuccessBlinking,
      
      // mapping to UI related states
      Services.Shared.Cloud.Contracts.HearingInstruments.HearingInstrumentProgrammingState.ConnectionLost or 
        Services.Shared.Cloud.Contracts.HearingInstruments.HearingInstrumentProgrammingState.Error => HIStatusIndicatorMode.Error,
      Services.Shared.Cloud.Contracts.HearingInstruments.HearingInstrumentProgrammingState.Disconnecting => HIStatusIndicatorMode.WarningBlinking,
      Services.Shared.Cloud.Contracts.HearingInstruments.HearingInstrumentProgrammingState.Disconnected => HIStatusIndicatorMode.Disabled,
      _ => null
    };
  }

  /// <summary>
  /// Only disconnecting and disconnected events change a side. Any other HiConnectionEventBase
  /// subtype yields null, so that side keeps the mode last set by either source.
  /// </summary>
  private static HIStatusIndicatorMode? MapCloudHiConnectionStateToIndicatorMode(HiConnectionEventBase connectionState)
  {
    return connectionState switch
    {
      HiDisconnectingEvent => HIStatusIndicatorMode.WarningBlinking,
      HiDisconnectedEvent => HIStatusIndicatorMode.Disabled,
      _ => null
    };
  }
}
