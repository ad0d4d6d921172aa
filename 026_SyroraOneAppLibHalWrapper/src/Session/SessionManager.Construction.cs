/*
 * Builds a SessionManager: the constructor stores each injected collaborator in its field, picks
 * the scheduler and sets the starting session mode. No collaborator is called or subscribed to
 * during construction; the constructor only assigns.
 */
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Setup;
using Syrora.OneApp.Lib.Hal.Wrapper.Watchdog;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using DynamicData;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Unit = System.Reactive.Unit;
using System.Reactive.Concurrency;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session;

internal sealed partial class SessionManager
{
    /// <summary>
    /// The mode changes run on the given scheduler (the task pool when none is given); the session starts empty.
    /// </summary>
    public SessionManager(
        IAppLogger<SessionManager> logger,
        ISessionStateTracker sessionStateTracker,
        IHiCommandExecutor commandExecutor,
        IConnectionMonitor connectionMonitor,
        IHalSessionConfiguration halSessionConfiguration,
        IWatchdog watchdog,
        IAppMessagingCenter appMessagingCenter,
        IPairingManager pairingManager,
        IReconnectionManager reconnectionManager,
        IEnumerable<IRemoteControlWorker> remoteControlWorkers,
        IHisInChargerStateListener hisInChargerStateListener,
        IBluetoothPermissionSource bluetoothPermissionSource,
        ILegacyStorageMigrationMonitor legacyStorageMigrationMonitor,
        IVersionTrackingWrapper versionTrackingWrapper,
        IScheduler scheduler = null)
    {
        // Each assignment is independent of the others, so reordering them changes nothing.
        _logger = logger;
        _sessionStateTracker = sessionStateTracker;
        _commandExecutor = commandExecutor;
        _connectionMonitor = connectionMonitor;
        _halSessionConfiguration = halSessionConfiguration;
        _watchdog = watchdog;
        _appMessagingCenter = appMessagingCenter;
        _pairingManager = pairingManager;
        _reconnectionManager = reconnectionManager;
        // The worker sequence is kept as the injected IEnumerable and not turned into a list here,
        // so any later enumeration walks the injected sequence.
        _remoteControlWorkers = remoteControlWorkers;
        _hisInChargerStateListener = hisInChargerStateListener;
        _bluetoothPermissionSource = bluetoothPermissionSource;
        _legacyStorageMigrationMonitor = legacyStorageMigrationMonitor;
        _versionTrackingWrapper = versionTrackingWrapper;
        // A null scheduler, including an omitted argument, falls back to
        // TaskPoolScheduler.Default; any other IScheduler passed in, such as a virtual-time one,
        // is used as is.
        _scheduler = scheduler ?? TaskPoolScheduler.Default;
        // Starting with EmptySessionMode means CurrentSessionMode is not null once the constructor
        // returns, so code reading it before any session opens sees an empty mode.
        CurrentSessionMode = new EmptySessionMode();
    }
}
