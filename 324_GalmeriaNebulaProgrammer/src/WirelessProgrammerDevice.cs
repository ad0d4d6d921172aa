/*
 * Manages one wireless programmer, identified by a serial number, that can be reached over a USB
 * cable, a Bluetooth dongle or both, and exposes it through IWirelessProgrammerDevice. A Stateless
 * state machine drives the connection. Connect chooses USB over Bluetooth and fires UsbConnect or
 * BtConnect, and the entry and exit actions open or drop links, start polling timers or the
 * connection kicker, and raise status events. Device arrival and removal, Bluetooth link callbacks
 * and timer callbacks fire triggers from other threads, so they and the public members coordinate
 * through the shared semaphore lock. Data calls need a Connected substate; they then pipeline
 * nearlink requests through a ring of queue slots sized by the nearlink's QueueSize.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Galmeria.Cosmos;
using System.IO;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Threading;
using Stateless;
using Timer = System.Timers.Timer;

namespace Galmeria.Nebula.Programmer
{
    /// <summary>
    /// Keeps the USB-side and Bluetooth-side handles for the same serial in usbDevice and btDevice.
    /// cosmosDevice points at whichever one is in use, and fittingDevice and nearlink are taken
    /// from it, so these three must be changed together whenever the active device changes.
    /// </summary>
    public class WirelessProgrammerDevice : IWirelessProgrammerDevice
    {
        /// <summary>
        /// Last on/off reading of the programmer's application, kept by UpdateLastApplicationState
        /// so that OffStatePollingTimerEvent can detect an On-to-off edge. Unknown means neither
        /// IsOn nor IsOff returned true.
        /// </summary>
        private enum ApplicationState
        {
            Unknown,
            Off,
            On,
        };

        /// <summary>
        /// Minimum protocol build numbers. CheckCompatible and CheckBTProtocol throw
        /// ProtocolVersionMismatch when the programmer's build is below requiredAlretraBuild, and
        /// CheckCompatible also does so on the Bluetooth path when the dongle's build is below
        /// requiredDongleBuild.
        /// </summary>
        private const int requiredAlretraBuild = 2;
        private const int requiredDongleBuild = 11;
        /// <summary>
        /// Builds recorded by the version checks. actualAlretraRevision gates the session
        /// Connect/Disconnect handshake and the connection kicker, which run only when it is 9 or
        /// more, so while it is still 0 those steps are skipped.
        /// </summary>
        private int actualAlretraRevision = 0;
        private int actualDongleRevision = 0;

        /// <summary>
        /// usbDevice and btDevice are filled in the constructor and in DeviceArrived and cleared in
        /// DeviceRemoved. cosmosDevice is the device in use, fittingDevice is its Fitting, and
        /// nearlink is the object returned by fittingDevice.GetFitting().
        /// </summary>
        private ICosmosDevice usbDevice = null;
        private ICosmosDevice btDevice = null;
        private ICosmosDevice cosmosDevice = null;
        private IFittingDevice fittingDevice = null;
        private IFittingNearlink nearlink = null;
        private int serial;

        /// <summary>
        /// Repeat interval of ConnectionKickerTimer; StartConnectionKicker also sends one kick
        /// immediately, before the first interval elapses.
        /// </summary>
        public const int ConnectionKickerInterval = 7000; // This is in ms.

        // Regarding ConnectionTimerRunning
        // Under most circumstances:
        //    ConnectTimer should be expired as long as we are not in the BtConnect state
        //    We are not in the BtConnect state as long as ConnectTimer is expired
        // The timer startup and timeout should be atomic with the fsm enter/exit, so:
        //    ConnectionTimerRunning equals ConnectTimer.Enabled
        //
        // But the transition from tear down to the next state happens while the timeout handler is running or in it's race window (lock only helps the next timeout)
        //    Tear down function calls StopConnectTimer which sets ConnectionTimerRunning to false when ConnectTimer.Enabled is true, that drops events
        private bool ConnectionTimerRunning = false;
        /// <summary>
        /// Set on every pass of the send and receive loops. The next ConnectionKick then only
        /// clears the flag and returns, so while nearlink traffic is flowing the kicker skips the
        /// device call.
        /// </summary>
        private bool SkipNextConnectionKick = false;
        /// <summary>
        /// Last neckloop state seen by the USB poll; NeckloopChanged is raised only when a poll
        /// reads a different value.
        /// </summary>
        private bool isNeckloopConnected;
        /// <summary>
        /// Counts ConnectionKick calls that were not skipped, including calls made while
        /// fittingDevice was null.
        /// </summary>
        public int NumberOfConnectionKicks = 0;
        /// <summary>
        /// Cached battery state, compared with new readings to decide whether BatteryStatusChanged
        /// should be raised.
        /// </summary>
        private BatteryStatus.EBatteryState LastBatteryState = BatteryStatus.EBatteryState.Unknown;
        private ApplicationState LastApplicationState = ApplicationState.Unknown;
        private const bool FSMTransitionOutput = false; // used for printf debug on transitions
        /// <summary>
        /// Id of the most recent TransportReconnect retry task. A task whose Id no longer matches,
        /// because reentry started a newer one or the exit action set this to null, returns without
        /// doing anything.
        /// </summary>
        private int? reconnectTaskID = null;
        /// <summary>
        /// Exception captured during a connect attempt, either when Connect fires its trigger or in
        /// BtConnectionChanged. Connect rethrows it instead of its generic "Could not connect"
        /// error.
        /// </summary>
        private Exception ConnectException = null;

        /// <summary>
        /// Monitor lock shared by the public members, the timer handlers and the device callbacks;
        /// the triggers fired from callbacks and tasks are fired while holding it.
        /// </summary>
        private object semaphore = new object();
        /// <summary>
        /// System.Timers raise Elapsed on thread-pool threads, so each handler takes semaphore
        /// before it reads the state or touches the device.
        /// </summary>
        private Timer OffStatePollingTimer = new Timer();
        private Timer BatteryLevelPollingTimer = new Timer();
        private Timer NeckloopPollingTimer = new Timer();
        /// <summary>
        /// Bounds a Bluetooth connect attempt: 5500 ms after BtConnect or BtReconnect is entered it
        /// fires Timeout, unless that state has been left first.
        /// </summary>
        private Timer ConnectTimer = new Timer(5500);
        private Timer ConnectionKickerTimer = new Timer();
        /// <summary>
        /// -1 means no battery level is known yet; UsbEntry treats it as low and picks the short
        /// polling interval.
        /// </summary>
        private int LastBatteryLevel = -1;
        /// <summary>
        /// Number of nearlink requests that may be in flight at once. It starts at 1,
        /// ConnectedEntry sets it to nearlink.QueueSize, and it is the modulus for the transmit and
        /// receive slot indexes in the send loops.
        /// </summary>
        private int maxOutstandingRequests = 1;

        /// <summary>
        /// Connecting and Connected are superstates. BtConnect, BtReconnect and TransportReconnect
        /// are substates of Connecting, and Usb and Bluetooth are substates of Connected. As a
        /// result, IsInState(Connected) is true in either transport substate, and a permit defined
        /// on a superstate also applies to its substates.
        /// </summary>
        enum States
        {
            Disconnected,
            Connecting,
            TransportReconnect,
            BtConnect, BtReconnect, Connected,
            Usb, Bluetooth,
        }
        /// <summary>
        /// Cable and Dongle triggers come from device arrival and removal, BtLinkUp and BtLinkLoss
        /// from the Bluetooth link callback, UsbConnect, BtConnect and Disconnect from the public
        /// calls, and Timeout from ConnectTimer.
        /// </summary>
        enum Triggers
        {
            CableInserted, CableRemoved, DongleInserted, DongleRemoved, BtLinkLoss, BtLinkUp, UsbConnect, BtConnect, Disconnect, Timeout
        }
        StateMachine<States, Triggers> fsm;

        /// <summary>
        /// connectionEvent is set on every exit from BtConnect and releases Connect while it waits.
        /// disconnectEvent is set on Bluetooth link-down or dongle removal and lets Disconnect wait
        /// up to 1000 ms for the link to drop.
        /// </summary>
        AutoResetEvent connectionEvent = new AutoResetEvent(false);
        AutoResetEvent disconnectEvent = new AutoResetEvent(false);

        /// <summary>
        /// OffStatePollingInterval is copied into its timer only in the constructor. The battery
        /// intervals are read each time UsbEntry or the battery poll sets the timer.
        /// </summary>
        public int OffStatePollingInterval = 100; // This is in ms.  100 ms was randomly chosen.
        public int BatteryLevelChangePollingIntervalLong = 600000; // This is in ms. 600000 ms is 10 min.
        public int BatteryLevelChangePollingIntervalShort = 60000; // This is in ms. 60000 ms is 1 min.
        /// <summary>
        /// Level below which the battery poll uses the short interval: for example, a level of 8
        /// gives 60000 ms and a level of 40 gives 600000 ms.
        /// </summary>
        public int BatteryLevelChangePollingIntervalThreshold = 10;

        /// <summary>
        /// Discovers the devices already present for serial, makes USB the active device when there
        /// is one, then builds the state machine in Disconnected and wires up the manager and timer
        /// events. Each device is opened only long enough to inspect its Fitting.
        /// BtConnectionChanged is subscribed for each Bluetooth device found, and DeviceRemoved
        /// unsubscribes it again.
        /// </summary>
        public WirelessProgrammerDevice(int serial)
        {
            this.serial = serial;

            IEnumerable<ICosmosDevice> devices = WirelessProgrammerManager.Instance.GetDevices(serial);
            foreach (ICosmosDevice device in devices)
            {
                device.Open();
                if (device.Fitting != null)
                {
                    // Any transport name other than "USB" is treated as Bluetooth. If several
                    // devices report the same transport, the last one enumerated is kept.
                    if (device.Fitting.GetTransportName().Equals("USB"))
                    {
                        usbDevice = device;
                    }
                    else
                    {
                        btDevice = device;
                        btDevice.Fitting.ConnectionChanged += BtConnectionChanged;
                    }
                }
                device.Close();
            }

            // USB is preferred as the active device; Bluetooth is used only when no cable device
            // was found.
            cosmosDevice = usbDevice;
            if (cosmosDevice == null) cosmosDevice = btDevice;
            if (cosmosDevice != null)
            {
                fittingDevice = cosmosDevice.Fitting;
                if (fittingDevice != null)
                {
                    nearlink = fittingDevice.GetFitting();
                }
            }

            // The state machine must exist before the manager events are subscribed, because
            // DeviceArrived and DeviceRemoved fire triggers on it. Stateless does not run
            // DisconnectedEntry for this initial state.
            fsm = new StateMachine<States, Triggers>(States.Disconnected);
            ConfigureFsm();

            WirelessProgrammerManager.Instance.OnDeviceArrived += DeviceArrived;
            WirelessProgrammerManager.Instance.OnDeviceRemoved += DeviceRemoved;

            OffStatePollingTimer.Interval = OffStatePollingInterval;
            OffStatePollingTimer.Elapsed += new ElapsedEventHandler(OffStatePollingTimerEvent);
            // One-shot: the handler restarts the timer only while the state is Usb, so leaving Usb
            // ends the polling without an explicit stop from the handler.
            OffStatePollingTimer.AutoReset = false;

            BatteryLevelPollingTimer.Elapsed += new ElapsedEventHandler(BatteryLevelPollingTimerEvent);
            BatteryLevelPollingTimer.AutoReset = false;

            NeckloopPollingTimer.Elapsed += new ElapsedEventHandler(NeckloopPollingTimerElapsed);
            NeckloopPollingTimer.Interval = 1000; // 1 seconds. This was arbitrarily selected
            NeckloopPollingTimer.AutoReset = false;

            ConnectionKickerTimer.Elapsed += ConnectionKickerEvent;
            ConnectionKickerTimer.Interval = ConnectionKickerInterval;
            // Unlike the USB polls, the kicker repeats on its own until StopConnectionKicker is
            // called.
            ConnectionKickerTimer.AutoReset = true;
        }

        /// <summary>
        /// Runs on each entry to Disconnected, whether from Timeout or dongle removal in BtConnect
        /// or from the Disconnect trigger. It stops the kicks, ends the programmer session when the
        /// link still reports connected, and then drops any Bluetooth link.
        /// </summary>
        private void DisconnectedEntry()
        {
            StopConnectionKicker();

            // disconnect the link if it's not dropped
            DisconnectDeviceIfConnected();
            DisconnectBT();
        }

        /// <summary>
        /// ConnectBt throws when the link request cannot be made, and that exception propagates out
        /// of fsm.Fire to the caller, which in Connect stores it in ConnectException. The timer is
        /// started only after ConnectBt returns.
        /// </summary>
        private void BtConnectEntry()
        {
            ConnectBt();
            StartConnectTimer();
        }

        /// <summary>
        /// Setting connectionEvent on every exit wakes Connect whichever trigger leaves BtConnect:
        /// BtLinkUp, Timeout, DongleRemoved, Disconnect or CableInserted.
        /// </summary>
        private void BtConnectExit()
        {
            connectionEvent.Set();
            StopConnectTimer();
        }

        /// <summary>
        /// Unlike BtConnectEntry, a failed ConnectBt is turned into DongleRemoved, which
        /// BtReconnect maps to TransportReconnect. The failure therefore becomes another transport
        /// retry instead of an exception thrown from Fire. Because BtReconnect permits reentry on
        /// Timeout, each expiry stops the timer, retries ConnectBt and starts the timer again.
        /// </summary>
        private void BtReconnectEntry()
        {
            try {
                ConnectBt();
                StartConnectTimer();
            }
            catch (Exception) {
                fsm.Fire(Triggers.DongleRemoved);
            }
        }

        private void BtReconnectExit()
        {
            StopConnectTimer();
        }

        /// <summary>
        /// Schedules the reconnect attempt on a background task that waits 250 ms, so the entry
        /// action returns without blocking the thread that fired the trigger. When that trigger was
        /// fired under semaphore, the Id is stored before the lock is released, and the task takes
        /// the same lock before comparing Ids. Reentry starts a newer task and overwrites the Id,
        /// so an older task that wakes up afterwards returns without acting.
        /// </summary>
        private void TransportReconnectEntry()
        {
            reconnectTaskID = Task.Factory.StartNew(() => {
                Thread.Sleep(250);

                lock (semaphore) {
                    if (Task.CurrentId != reconnectTaskID) {
                        return; //intended for stale task
                    }
                    // The cable is tried before the dongle. On success, CableInserted moves to Usb
                    // and DongleInserted moves to BtReconnect. If Open or the resulting transition
                    // throws, the matching Removed trigger re-enters this state and schedules
                    // another attempt 250 ms later.
                    if (usbDevice != null) {
                        try {
                            // attempt to connect the device
                            cosmosDevice?.Open();
                            fittingDevice = cosmosDevice?.Fitting;
                            fsm.Fire(Triggers.CableInserted);
                        }
                        catch (Exception) {
                            fsm.Fire(Triggers.CableRemoved);
                        }
                    }
                    else if (btDevice != null) {
                        try {
                            // attempt to connect the device
                            cosmosDevice?.Open();
                            fittingDevice = cosmosDevice?.Fitting;
                            fsm.Fire(Triggers.DongleInserted);
                        }
                        catch (Exception) {
                            fsm.Fire(Triggers.DongleRemoved);
                        }
                    }
                }
            }).Id;
        }

        /// <summary>
        /// Runs on every way out of TransportReconnect, including reentry. It reselects the active
        /// device, preferring USB, reopens it, and refreshes fittingDevice and nearlink before the
        /// next state's entry actions use them. Clearing reconnectTaskID makes any pending retry
        /// task a no-op. cosmosDevice can be null while the task runs after a removal; it is chosen
        /// again here.
        /// </summary>
        private void TransportReconnectExit() {
            reconnectTaskID = null;
            cosmosDevice = usbDevice ?? btDevice;
            fittingDevice = null;
            nearlink = null;
            if (cosmosDevice != null) {
                cosmosDevice.Open();
                fittingDevice = cosmosDevice.Fitting;

                if (fittingDevice != null) {
                    nearlink = fittingDevice.GetFitting();
                }
            }
        }

        /// <summary>
        /// As the Connected superstate, this entry runs before UsbEntry or BluetoothEntry. It
        /// reports the current connection status and battery status to listeners and then sets the
        /// pipeline depth. When fittingDevice is null it returns early and leaves
        /// maxOutstandingRequests unchanged.
        /// </summary>
        private void ConnectedEntry()
        {
            if (fittingDevice == null) return;

            /* Deal with the race condition on connecting if Bluetooth */
            if (cosmosDevice == btDevice) {
                /* Wait a while for the ConnectionKick to work*/
                /* Or for the neckloop to go connected before finishing connectedEntry */
                Thread.Sleep(500);
            }

            DeviceConnection connection;
            if (fittingDevice.ReadConnectionStatus(out connection))
            {
                if (ConnectionStatusChanged != null) ConnectionStatusChanged(this, connection);
            }

            BatteryStatus status;
            if (fittingDevice.ReadBatteryStatus(out status))
            {
                LastBatteryState = status.batteryState;
                if (status.batteryLevelAvailable)
                {
                    if (LastBatteryLevel != status.batteryLevel ||
                        LastBatteryState != status.batteryState)
                    {
                        LastBatteryLevel = status.batteryLevel;
                        LastBatteryState = status.batteryState;
                        if (BatteryStatusChanged != null) BatteryStatusChanged(this, status);
                    }
                }
                else
                {
                    // With no level available the cache is reset to -1, so the next available
                    // level other than -1 is reported as a change.
                    LastBatteryLevel = -1;
                }
            }

            // For example, a QueueSize of 4 lets Send keep four requests in flight in slots 0 to
            // 3.
            maxOutstandingRequests = nearlink.QueueSize;
        }

        /// <summary>
        /// Runs after UsbExit or BluetoothExit, and only when Connected is left altogether. It
        /// reports a disconnected status with link quality 0 so that listeners see the drop without
        /// another device read.
        /// </summary>
        private void ConnectedExit()
        {
            StopConnectionKicker();

            // We are dropping the link from here, so
            // fire an event for the nearlink connection status
            if (ConnectionStatusChanged != null)
            {
                DeviceConnection connection = new DeviceConnection();
                connection.connected = false;
                connection.linkQuality = 0;
                ConnectionStatusChanged(this, connection);
            }
        }

        /// <summary>
        /// Drops any Bluetooth link so that only the cable is used, opens the programmer session,
        /// starts the kicker, and arms the three one-shot polls for off state, battery and
        /// neckloop. The Bluetooth substate instead subscribes to device events for the same
        /// information.
        /// </summary>
        private void UsbEntry()
        {
            DisconnectBT();
            ConnectDevice();
            StartConnectionKicker();
            OffStatePollingTimer.Start();

            // Uses a fixed threshold of 10 against the cached level: a cached 25 gives the long
            // interval, while 5 or the unknown value -1 gives the short one.
            if (LastBatteryLevel >= 10)
                BatteryLevelPollingTimer.Interval = BatteryLevelChangePollingIntervalLong;
            else
                BatteryLevelPollingTimer.Interval = BatteryLevelChangePollingIntervalShort;
            BatteryLevelPollingTimer.Start();

            NeckloopPollingTimer.Start();
        }
        /// <summary>
        /// Polls are stopped before the session is ended, so no poll handler starts another device
        /// read on the way out. DisconnectDeviceIfConnected does nothing once fittingDevice has
        /// been cleared by a removal.
        /// </summary>
        private void UsbExit()
        {
            OffStatePollingTimer.Stop();
            BatteryLevelPollingTimer.Stop();
            NeckloopPollingTimer.Stop();
            DisconnectDeviceIfConnected();
        }

        private void BluetoothEntry()
        {
            // Bluetooth reaches the programmer through a proxy, so the programmer's own build is
            // checked here before ConnectDevice relies on actualAlretraRevision.
            CheckBTProtocol();
            ConnectDevice();
            StartConnectionKicker();

            // These subscriptions are removed by UnsubscribeFromEvents in BluetoothExit, or by
            // DeviceRemoved when the active device goes away. Both remove them from the
            // fittingDevice and nearlink current at that moment.
            fittingDevice.PowerChanged += CosmosPowerChanged;
            fittingDevice.BatteryChanged += CosmosBatteryChanged;
            fittingDevice.NeckloopChanged += CosmosNeckloopChanged;
            nearlink.NearLinkConnectionChanged += CosmosNearlinkConnectionChanged;
        }

        private void BluetoothExit()
        {
            UnsubscribeFromEvents();
        }

        [Conditional("DEBUG")]
        private void DPRINTF(string Message)
        {
            Console.WriteLine(Message);
        }

        /// <summary>
        /// The null checks let this run after DeviceRemoved has cleared fittingDevice or nearlink;
        /// the nearlink handler is removed only when nearlink is still set.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            if (fittingDevice == null) return;
            fittingDevice.PowerChanged -= CosmosPowerChanged;
            fittingDevice.BatteryChanged -= CosmosBatteryChanged;
            fittingDevice.NeckloopChanged -= CosmosNeckloopChanged;

            if (nearlink == null) return;
            nearlink.NearLinkConnectionChanged -= CosmosNearlinkConnectionChanged;
        }

        /// <summary>
        /// Requests a link only for a device that exposes Bluetooth and otherwise returns without
        /// doing anything. An InvalidOperationException becomes NotPaired, any other exception
        /// becomes Unspecified, and a false result becomes a DeviceConnection link exception.
        /// </summary>
        private void ConnectBt()
        {
            if (cosmosDevice.Bluetooth != null)
            {
                bool status;
                try
                {
                    status = cosmosDevice.Bluetooth.Connect();
                }
                catch (InvalidOperationException exInvalidOperation)
                {
                    throw new ALRETRAException(ExceptionCause.NotPaired, exInvalidOperation.Message);
                }
                catch (Exception exception)
                {
                    throw new ALRETRAException(ExceptionCause.Unspecified, exception.Message);
                }
                if (!status)
                {
                    throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Nautilus communication problem");
                }
            }
            else
            {
                //No need to do anything for USB
            }
        }

        /// <summary>
        /// Uses btDevice rather than cosmosDevice, so a Bluetooth link is dropped even while USB is
        /// the active device, which is how UsbEntry uses it.
        /// </summary>
        private void DisconnectBT()
        {
            if (btDevice != null && btDevice.Bluetooth != null)
            {
                btDevice.Bluetooth.Disconnect();
            }
        }

        /// <summary>
        /// Transition map. From Disconnected, Connect's UsbConnect goes to Usb and BtConnect goes
        /// to BtConnect. BtConnect reaches Bluetooth on BtLinkUp and falls back to Disconnected on
        /// Timeout or dongle removal, while a link loss in Bluetooth goes to BtReconnect, which
        /// keeps retrying. Removing a cable or dongle while connected or reconnecting leads to
        /// TransportReconnect, which moves to Usb on CableInserted or to BtReconnect on
        /// DongleInserted.
        /// </summary>
        void ConfigureFsm()
        {
            fsm.Configure(States.Disconnected)
                .Permit(Triggers.BtConnect, States.BtConnect)
                .Permit(Triggers.UsbConnect, States.Usb)
                .OnEntry(() => DisconnectedEntry());

            // Permits declared here are inherited by the three substates: Disconnect from any of
            // them goes to Disconnected. CableInserted goes to TransportReconnect, except in
            // TransportReconnect itself, whose own permit sends it to Usb.
            fsm.Configure(States.Connecting)
                .Permit(Triggers.Disconnect, States.Disconnected)
                .Permit(Triggers.CableInserted, States.TransportReconnect);

            fsm.Configure(States.BtConnect)
                .SubstateOf(States.Connecting)
                .Permit(Triggers.Timeout, States.Disconnected)
                .Permit(Triggers.BtLinkUp, States.Bluetooth)
                .Permit(Triggers.DongleRemoved, States.Disconnected)
                .OnEntry(() => BtConnectEntry())
                .OnExit(() => BtConnectExit());

            fsm.Configure(States.BtReconnect)
                .SubstateOf(States.Connecting)
                .PermitReentry(Triggers.Timeout)
                .Permit(Triggers.BtLinkUp, States.Bluetooth)
                .Permit(Triggers.DongleRemoved, States.TransportReconnect)
                .OnEntry(() => BtReconnectEntry())
                .OnExit(() => BtReconnectExit());

            // Reentry on either Removed trigger runs the exit action and then the entry action
            // again, which starts a new delayed retry task.
            fsm.Configure(States.TransportReconnect)
                .SubstateOf(States.Connecting)
                .PermitReentry(Triggers.CableRemoved)
                .PermitReentry(Triggers.DongleRemoved)
                .Permit(Triggers.DongleInserted, States.BtReconnect)
                .Permit(Triggers.CableInserted, States.Usb)
                .OnEntry(() => TransportReconnectEntry())
                .OnExit(() => TransportReconnectExit());

            fsm.Configure(States.Connected)
                .Permit(Triggers.Disconnect, States.Disconnected)
                .OnEntry(() => ConnectedEntry())
                .OnExit(() => ConnectedExit());

            // Usb declares no DongleInserted permit, so a dongle that arrives while on the cable
            // is ignored.
            fsm.Configure(States.Usb)
                .SubstateOf(States.Connected)
                .Permit(Triggers.CableRemoved, States.TransportReconnect)
                .OnEntry(() => UsbEntry())
                .OnExit(() => UsbExit());

            // A cable inserted while on Bluetooth goes through TransportReconnect, whose retry and
            // exit both prefer USB, so the cable takes over from the dongle.
            fsm.Configure(States.Bluetooth)
                .SubstateOf(States.Connected)
                .Permit(Triggers.CableInserted, States.TransportReconnect)
                .Permit(Triggers.DongleRemoved, States.TransportReconnect)
                .Permit(Triggers.BtLinkLoss, States.BtReconnect)
                .OnEntry(() => BluetoothEntry())
                .OnExit(() => BluetoothExit());

            // Ignore any triggers not defined for the current state.
            fsm.OnUnhandledTrigger((state, trigger) => { return; }); //silence all state machine warnings

            // One-shot, so each StartConnectTimer produces at most one Timeout; the reentry of
            // BtReconnect starts it again.
            ConnectTimer.AutoReset = false; //false makes for cleaner restarts
            ConnectTimer.Elapsed += ConnectTimer_Elapsed;

        }

        void PrintTransitions(StateMachine<States, Triggers>.Transition CurrentTransition)
        {
            if (FSMTransitionOutput == true)
            {
                Console.WriteLine("Init: " + CurrentTransition.Destination.ToString() + " <-- " + CurrentTransition.Source.ToString() + "   due to trigger " + CurrentTransition.Trigger.ToString());
            }
        }

        /// <summary>
        /// Timeout is fired only while ConnectionTimerRunning is set, and the check and the Fire
        /// happen with semaphore held. The expiry therefore cannot interleave with a trigger fired
        /// by a device or link callback.
        /// </summary>
        private void ConnectTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (semaphore) {
                if (ConnectionTimerRunning == true) {
                    fsm.Fire(Triggers.Timeout);
                }
            }
        }

        /// <summary>
        /// Gate for the data and query members. It passes in Usb and Bluetooth because both are
        /// substates of Connected, and throws a DeviceConnection link exception in every other
        /// state, including the Connecting substates.
        /// </summary>
        private void CheckLinkEstablished()
        {
            if (!fsm.IsInState(States.Connected))
            {
                throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Not connected to programmer");
            }
        }

        /// <summary>
        /// A failed status read counts as a link error. A successful read that returns a non-null
        /// message means the device reported a fault, and Malfunction is thrown; only a null
        /// message passes.
        /// </summary>
        private void CheckSelfTest()
        {
            string msg;
            if (!fittingDevice.GetStatus(out msg))
            {
                throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, msg);
            }
            if (msg != null)
            {
                throw new ALRETRAException(ExceptionCause.Malfunction, msg);
            }
        }

        /// <summary>
        /// Called by Connect before any trigger, against the device Connect has just chosen. Major
        /// and minor versions must match exactly: library 2.1.x with device 2.1.y passes, but
        /// device 2.2.y throws. Over Bluetooth the version read here is the dongle's, so only
        /// actualDongleRevision is set here; the programmer's build is checked later by
        /// CheckBTProtocol.
        /// </summary>
        private void CheckCompatible()
        {
            Version alretraVersion;
            if (!cosmosDevice.GetProtocolVersion(out alretraVersion))
            {
                throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Cannot retrieve programmer protocol version");
            }

            Version dllVersion;
            cosmosDevice.Getdll_to_deviceProtocolVersion(out dllVersion);

            //Constraint - major and minor versions of device protocol and DLL must match
            if (alretraVersion.Major != dllVersion.Major || alretraVersion.Minor != dllVersion.Minor)
            {
                throw new ALRETRAException(ExceptionCause.ProtocolVersionMismatch, String.Format("Programmer interface: protocol version mismatch.\n" +
                    "Expected device protocol: {0}.{1}.{2}. Actual device protocol: {3}.{4}.{5}", dllVersion.Major, dllVersion.Minor, dllVersion.Build, alretraVersion.Major, alretraVersion.Minor, alretraVersion.Build));
            }

            // For example, a dongle reporting build 10 is below requiredDongleBuild (11) and
            // throws even when major and minor match.
            if (cosmosDevice == btDevice)
            {
                //Constraint: Build# of device protocol in dongle must be at least the required dongle build
                if (alretraVersion.Build < requiredDongleBuild)
                {
                    throw new ALRETRAException(ExceptionCause.ProtocolVersionMismatch, String.Format("Programmer interface: protocol version mismatch.\n" +
                    "Expected device protocol: {0}.{1}.{2}. Actual device protocol: {3}.{4}.{5}", dllVersion.Major, dllVersion.Minor, dllVersion.Build, alretraVersion.Major, alretraVersion.Minor, alretraVersion.Build));
                }
                // For the dongle, actualDongleRevision is recorded. For the programmer over USB,
                // actualAlretraRevision is recorded, and Bluetooth sets that from the proxied device
                // instead.
                actualDongleRevision = alretraVersion.Build; //Store the Build# as dongle version for proxying to display in UI later
            }
            // For example, build 1 is below requiredAlretraBuild (2) and throws. Build 9 passes
            // and also enables the session handshake and the kicker.
            if (cosmosDevice == usbDevice)
            {
                //Constraint: Build# of device protocol in programmer must be at least the required programmer build
                if (alretraVersion.Build < requiredAlretraBuild)
                {
                    throw new ALRETRAException(ExceptionCause.ProtocolVersionMismatch, String.Format("Programmer interface: protocol version mismatch.\n" +
                    "Expected device protocol: {0}.{1}.{2}. Actual device protocol: {3}.{4}.{5}", dllVersion.Major, dllVersion.Minor, dllVersion.Build, alretraVersion.Major, alretraVersion.Minor, alretraVersion.Build));
                }
                actualAlretraRevision = alretraVersion.Build; //Store the Build# as programmer version
            }
        }

        /// <summary>
        /// Only programmers at build 9 or above get the explicit session Connect; older ones return
        /// immediately. Any status other than Success throws, including Connected, so a previous
        /// session has to be ended first. DisconnectedEntry and UsbExit do that through
        /// DisconnectDeviceIfConnected.
        /// </summary>
        private void ConnectDevice()
        { 
            if (actualAlretraRevision >= 9)
            {
                EConnectStatus status;
                if (!fittingDevice.Connect(out status))
                {
                    throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "The Nautilus call Application.Connect failed.");
                }
                switch (status)
                {
                    case EConnectStatus.Success:
                        break;
                    case EConnectStatus.Refused:
                        throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "The wireless programmer could not accept connection.");
                    case EConnectStatus.Connected:
                        throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "The wireless programmer has already been connected.");
                    default:
                        throw new ALRETRAException(ExceptionCause.Unspecified, "The wireless programmer's Connect call returned an unexpected status.");
                }
            }
        }

        private void CheckBTProtocol()
        {
            Version alretraVersion;
            Version dllVersion;

            cosmosDevice.Getdll_to_deviceProtocolVersion(out dllVersion);

            // On bluetooth the connecting to a tool is done through a proxy device.
            // This means that on BT, the protocol version is of the proxy and not of the tool.
            // The tool's protocol version is available on the devices inside the proxy
            IProxyDevice proxiedDevice = (IProxyDevice)cosmosDevice;
            if (!proxiedDevice.GetProxiedDevice().GetProtocolVersion(out alretraVersion))
            { 
                throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Could not read the protocol version.");
            }

            //Constraint: Build# of device protocol in programmer must be at least the required programmer build
            if (alretraVersion.Build < requiredAlretraBuild)
            {
                throw new ALRETRAException(ExceptionCause.ProtocolVersionMismatch, String.Format("Programmer interface: protocol version mismatch.\n" +
                    "Expected device protocol: {0}.{1}.{2}. Actual device protocol: {3}.{4}.{5}", dllVersion.Major, dllVersion.Minor, dllVersion.Build, alretraVersion.Major, alretraVersion.Minor, alretraVersion.Build));
            }
            actualAlretraRevision = alretraVersion.Build; //Store the Build# as programmer version
        }

        /// <summary>
        /// Uses the same build-9 gate as ConnectDevice. The session is ended only when the status
        /// read succeeds and reports connected, and nothing happens when fittingDevice has been
        /// cleared.
        /// </summary>
        private void DisconnectDeviceIfConnected()
        {
            if (actualAlretraRevision >= 9)
            {
                if (fittingDevice == null) return;
                DeviceConnection connection;
                bool success = fittingDevice.ReadConnectionStatus(out connection);

                if (connection.connected && success)
                {
                    fittingDevice.Disconnect();
                }
            }
        }

        /// <summary>
        /// The flag is set before Start, so an Elapsed raised immediately already sees it as true.
        /// </summary>
        private void StartConnectTimer() {
            ConnectionTimerRunning = true;
            ConnectTimer.Start();
        }

        /// <summary>
        /// The flag is cleared first, so an Elapsed that is already on its way finds it false and
        /// fires nothing.
        /// </summary>
        private void StopConnectTimer() {
            ConnectionTimerRunning = false;
            ConnectTimer.Stop();
        }

        /// <summary>
        /// Kicks once immediately, then every ConnectionKickerInterval ms; builds below 9 get
        /// neither the kicks nor the timer.
        /// </summary>
        private void StartConnectionKicker()
        {
            if (actualAlretraRevision >= 9) //If protocol supports connection kicker
            {
                ConnectionKick(); // Run a connection kick before starting the timer!
                ConnectionKickerTimer.Start();
            }
        }

        // Cleans up the connection kicker and resources.
        public void StopConnectionKicker()
        {
            ConnectionKickerTimer.Stop();
        }

        // Event that gets called with each ConnectionKickerTimerInterval ms.
        private void ConnectionKickerEvent(object source, ElapsedEventArgs e)
        {
            // Elapsed can still be delivered after Stop; checking Enabled discards such a late
            // tick.
            if (!ConnectionKickerTimer.Enabled)
            {
                return; 
            }
            ConnectionKick();
        }


        // Performs a connection kick
        private void ConnectionKick()
        {
            if (SkipNextConnectionKick)
            {
                SkipNextConnectionKick = false;
                return;
            }
            if (fittingDevice != null)
            {
                EConnectionKickStatus connectionKickStatus;
                ((IConnectionKickerClient)fittingDevice).ConnectionKick(out connectionKickStatus);
            }
            NumberOfConnectionKicks++;
        }

        private static byte[] FromNLAddress(NLAddress address)
        {
            byte[] result = new byte[5];
            result[0] = address.Vendor;
            byte[] addressBytes = BitConverter.GetBytes(address.Address);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(addressBytes);
            }
            Array.Copy(addressBytes, 0, result, 1, 4);
            return result;
        }

        private static NLAddress ToNLAddress(byte[] address)
        {
            NLAddress result = new NLAddress();
            result.Vendor = address[0];
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(address);
                result.Address = BitConverter.ToUInt32(address, 0);
            }
            else
            {
                result.Address = BitConverter.ToUInt32(address, 1);
            }
            return result;
        }

        private static NearlinkPacket FromRxArray(byte[] rxMessage, byte length)
        {
            NearlinkPacket packet = new NearlinkPacket();
            packet.Crc = (NearlinkCrc)Enum.ToObject(typeof(NearlinkCrc), (rxMessage[1] >> 2) & 3);
            packet.Protocol = (NearlinkProtocol)Enum.ToObject(typeof(NearlinkProtocol), (rxMessage[1] >> 4) & 3);
            byte[] address = new byte[5];
            Array.Copy(rxMessage, 2, address, 0, 5);
            packet.DestAddress = ToNLAddress(address);
            Array.Copy(rxMessage, 7, address, 0, 5);
            packet.SrcAddress = ToNLAddress(address);
            int crcSize = Convert.ToInt32(packet.Crc == NearlinkCrc.Crc32 ? 4 : (int)packet.Crc);
            packet.Payload = new byte[length - 12 - crcSize];
            Array.Copy(rxMessage, 12, packet.Payload, 0, packet.Payload.Length);
            return packet;
        }

        /// <summary>
        /// Turns the result of one SendReceiveComplete into exceptions. On any failure the queue is
        /// flushed before throwing, so requests still queued behind the failed one are discarded.
        /// NoResponse is reported as the programmer being off. The NoNearlink message reads
        /// IsNeckloopConnected, which takes semaphore again on the same thread; Monitor locks are
        /// reentrant, so this does not deadlock. Statuses not listed return without an error.
        /// </summary>
        private void HandleSendReceiveCompleteStatus(bool nautilusStatus, NearlinkStatus status)
        {
            if (!nautilusStatus || status != NearlinkStatus.Success)
            {
                nearlink.Flush();
            }
            if (!nautilusStatus)
            {
                throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Nautilus SendReceiveComplete call failed.");
            }

            switch (status)
            {
                case NearlinkStatus.Success:
                    return;
                case NearlinkStatus.BadID:
                    throw new ALRETRALinkException(LinkExceptionCause.BadID, "Bad SendReceiveID");
                case NearlinkStatus.OtherError:
                    throw new ALRETRALinkException(LinkExceptionCause.NLInterference, "The nearlink channel is busy");
                case NearlinkStatus.NoNearlink:
                    throw new ALRETRALinkException(LinkExceptionCause.NoiseInterference, "Too much noise or no device. IsNeckloopConnected: " + IsNeckloopConnected);
                case NearlinkStatus.NoResponse:
                    throw new ALRETRAException(ExceptionCause.PowerOff, PowerOffMessage);
                case NearlinkStatus.NoMoreRetries:
                    throw new ALRETRALinkException(LinkExceptionCause.RetriesExhausted, "The maximum number of retries has been reached without a response");
            }
        }

        /// <summary>
        /// Checks one SendReceiveAsync submission and flushes immediately on failure. QueueFull is
        /// reported with cause BadID and an empty message, and NoNearlink is reported as the
        /// programmer being off.
        /// </summary>
        private void HandleSendReceiveStatus(bool nautilusStatus, SendReceiveAsyncStatus status)
        {
            if (!nautilusStatus || status != SendReceiveAsyncStatus.Success)
            {
                // If we couldn't talk, we're gonna want to flush now rather than wait for SendReceiveComplete
                nearlink.Flush();
            }
            if (!nautilusStatus)
            {
                throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "The SendReceiveAsync nautilus call failed");
            }
            switch (status)
            {
                case SendReceiveAsyncStatus.Success:
                    break;
                case SendReceiveAsyncStatus.QueueFull:
                    throw new ALRETRALinkException(LinkExceptionCause.BadID, "");
                case SendReceiveAsyncStatus.NoNearlink:
                    throw new ALRETRAException(ExceptionCause.PowerOff, PowerOffMessage);
            }
        }

        /// <summary>
        /// Handles removal of either transport for this serial. If the removed device is the active
        /// one, its events are detached and the active handles cleared before the trigger is fired.
        /// Exit actions that run during the transition then find fittingDevice null and skip their
        /// device calls. In Disconnected the Removed triggers are ignored and only the handles
        /// change.
        /// </summary>
        private void DeviceRemoved(ICosmosDevice device, int serial)
        {
            lock (semaphore) {
                if (serial == this.serial && device.Fitting != null)
                {
                    // if the Cosmos device is current, flag it as unavailable
                    if (device == cosmosDevice)
                    {
                        UnsubscribeFromEvents();

                        fittingDevice = null;
                        nearlink = null;
                        cosmosDevice = null;
                    }

                    /* USB Case */
                    if (device == usbDevice)
                    {
                        usbDevice = null;
                        fsm.Fire(Triggers.CableRemoved);
                    }
                    /* BT Case */
                    else if (device == btDevice)
                    {
                        device.Fitting.ConnectionChanged -= BtConnectionChanged;
                        btDevice = null;
                        fsm.Fire(Triggers.DongleRemoved);
                        // Releases a Disconnect that is waiting for the Bluetooth link to drop,
                        // since a removed dongle will not report the drop itself.
                        disconnectEvent.Set(); //in case cosmos was trying to send a disconnected event
                    }
                }
            }
        }

        /// <summary>
        /// Records the new transport handle and fires its Inserted trigger. In TransportReconnect
        /// this moves straight to Usb or BtReconnect, a cable inserted during BtConnect or
        /// Bluetooth moves to TransportReconnect, and in other states the trigger is ignored. If
        /// the transition throws, the matching Removed trigger is fired instead.
        /// </summary>
        private void DeviceArrived(ICosmosDevice device, int serial) {
            lock (semaphore) {
                if (serial == this.serial && device.Fitting != null) {
                    // Save the handles to the device and setup callbacks
                    if(device.Fitting.GetTransportName().Equals("USB"))
                    {
                        usbDevice = device;
                        try {
                            fsm.Fire(Triggers.CableInserted);
                        }
                        catch (Exception) {
                            fsm.Fire(Triggers.CableRemoved);
                        }
                    }
                    else
                    {
                        btDevice = device;
                        device.Fitting.ConnectionChanged += BtConnectionChanged;
                        try {
                            fsm.Fire(Triggers.DongleInserted);
                        }
                        catch (Exception) {
                            fsm.Fire(Triggers.DongleRemoved);
                        }
                    }

                    // In Disconnected no entry action chooses the active device, so it is chosen
                    // here, preferring USB. Connect and the read members then have a device to
                    // use.
                    if (fsm.IsInState(States.Disconnected)) {
                        // current device should be Disconnected
                        cosmosDevice = usbDevice != null ? usbDevice : btDevice;
                        fittingDevice = cosmosDevice.Fitting;
                        if (fittingDevice != null) {
                            nearlink = fittingDevice.GetFitting();
                        }
                    }
                }
            }
        }

        // Device event handlers
        private void CosmosNeckloopChanged(bool connected)
        {
            // The notification is raised on a task rather than on the device's callback thread.
            // This handler and CosmosPowerChanged do not take semaphore.
            Task.Factory.StartNew(() => {
                NeckloopStatus status = new NeckloopStatus();
                status.bConnected = connected;
                if (NeckloopChanged != null) NeckloopChanged(this, status);
            });
        }

        private void CosmosPowerChanged(bool isOn)
        {
            // Only a power-off is reported; power-on notifications are dropped.
            Task.Factory.StartNew(() =>
            {
                if (!isOn && DeviceOff != null) DeviceOff(this, null);
            });
        }
        /// <summary>
        /// Subscribed for every Bluetooth device found, so it acts only while Bluetooth is the
        /// active transport. BtLinkUp completes BtConnect or BtReconnect, and BtLinkLoss sends
        /// Bluetooth to BtReconnect. If the transition throws, for example from the version or
        /// session checks in BluetoothEntry, the exception is kept for Connect and DongleRemoved is
        /// fired. That trigger leads BtConnect to Disconnected and the other states to
        /// TransportReconnect.
        /// </summary>
        private void BtConnectionChanged(DeviceConnection connection) 
        {
            Task.Factory.StartNew(() => {
                lock (semaphore) {
                    if (cosmosDevice == btDevice) {
                        try {
                            fsm.Fire(connection.connected == true ? Triggers.BtLinkUp : Triggers.BtLinkLoss);
                        }
                        catch (Exception exception) {
                            ConnectException = exception;
                            fsm.Fire(Triggers.DongleRemoved);
                        }
                        // A link-down report also wakes a Disconnect waiting on disconnectEvent,
                        // whether or not the trigger succeeded.
                        if (connection.connected == false) {
                            disconnectEvent.Set();
                        }
                    }
                }
            });
        }
        private void CosmosBatteryChanged(BatteryStatus status)
        {
            // A report is raised when its level is available and differs from the cache, or when
            // its state differs from the cache. For example, a cached 50 followed by a report of
            // 50 with a different state is still raised.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    lock (semaphore) {
                        // See if we've got a new battery level or state
                        if ((status.batteryLevelAvailable && (status.batteryLevel != LastBatteryLevel)) || status.batteryState != LastBatteryState) {
                            LastBatteryLevel = status.batteryLevel;
                            LastBatteryState = status.batteryState;
                            if (BatteryStatusChanged != null) {
                                BatteryStatusChanged(this, status);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // timer may have been cancelled
                }
            });
        }
        private void CosmosNearlinkConnectionChanged(NearLinkLinkStatus status)
        {
            // Forwards the link status to LinkQualityChanged on a task; listeners run while
            // semaphore is held.
            Task.Factory.StartNew(() => {
                lock (semaphore) {
                    if (LinkQualityChanged != null)
                    {
                        LinkQualityChanged(this, status);
                    }
                }
            });
        }

        // Neckloop Polling
        private void NeckloopPollingTimerElapsed(object source, ElapsedEventArgs e)
        {
            lock (semaphore)
            {
                if (fsm.IsInState(States.Usb))
                {
                    bool isNeckloopConnected;
                    if (fittingDevice.ReadNeckloopStatus(out isNeckloopConnected) && isNeckloopConnected != this.isNeckloopConnected)
                    {
                        this.isNeckloopConnected = isNeckloopConnected;
                        NeckloopStatus status = new NeckloopStatus();
                        status.bConnected = this.isNeckloopConnected;
                        if (NeckloopChanged != null) NeckloopChanged(this, status);
                    }
                    NeckloopPollingTimer.Start();
                }
            }
        }

        /// <summary>
        /// Classifies the application by IsOn first and then by IsOff; if neither read succeeds
        /// with true, the state is Unknown. It is called while semaphore is already held, and the
        /// nested lock works because Monitor locks are reentrant.
        /// </summary>
        private void UpdateLastApplicationState()
        {
            lock (semaphore)
            {
                bool on;
                if (fittingDevice.IsOn(out on) && on)
                {
                    LastApplicationState = ApplicationState.On;
                    return;
                }
                bool off;
                if (fittingDevice.IsOff(out off) && off)
                {
                    LastApplicationState = ApplicationState.Off;
                    return;
                }
                LastApplicationState = ApplicationState.Unknown;
            }
        }

        // Polling of Application on/off state occurs at a very fast rate and the application on/off state is very volatile.
        // Therefore, we can only check for transition at a slow rate.
        // On/Off state transition that last less than OffStatePollingInterval ms will be missed.
        private void OffStatePollingTimerEvent(object source, ElapsedEventArgs e)
        {
            // DeviceOff is raised only on an On-to-not-on edge: the previous poll must have
            // recorded On, and this IsOn read must succeed with false. For example, polls reading
            // on, on, off raise one DeviceOff at the third poll, and a fourth poll reading off
            // raises nothing because LastApplicationState is no longer On.
            lock (semaphore)
            {
                if (fsm.IsInState(States.Usb))
                {
                    bool on;
                    if (fittingDevice.IsOn(out on) && !on &&
                        LastApplicationState == ApplicationState.On)
                    {
                        UpdateLastApplicationState();
                        if (DeviceOff != null)
                            DeviceOff(this, null);
                    }
                    else
                    {
                        UpdateLastApplicationState();
                    }
                    OffStatePollingTimer.Start();
                }
            }
        }

        /// <summary>
        /// Reads the battery while in Usb and picks the next interval from the level: for example,
        /// 7 (below the threshold of 10) gives 60000 ms and 55 gives 600000 ms.
        /// BatteryStatusChanged is raised only when the level differs from the cached one.
        /// </summary>
        private void BatteryLevelPollingTimerEvent(object source, ElapsedEventArgs e)
        {
            lock (semaphore)
            {
                if (fsm.IsInState(States.Usb))
                {
                    BatteryStatus status = ReadBatteryStatus();
                    if ((status.batteryState != BatteryStatus.EBatteryState.Critical) &&
                        (status.batteryState != BatteryStatus.EBatteryState.Depleted)) // stop polling battery if Depleted or Critical
                    {
                        if (status.batteryLevel < BatteryLevelChangePollingIntervalThreshold)
                        {
                            BatteryLevelPollingTimer.Interval = BatteryLevelChangePollingIntervalShort;
                        }
                        else
                        {
                            BatteryLevelPollingTimer.Interval = BatteryLevelChangePollingIntervalLong;
                        }
                        BatteryLevelPollingTimer.AutoReset = true;
                        BatteryLevelPollingTimer.Enabled = true;

                        // Notify listeners if the reading reported by the Programmer Hardware has different value than the cached value.
                        if (status.batteryLevel != LastBatteryLevel)
                        {
                            LastBatteryLevel = status.batteryLevel;

                            if (BatteryStatusChanged != null) BatteryStatusChanged(this, status);
                        }
                    }
                    BatteryLevelPollingTimer.Start();
                }
            }
        }

#region Device Interface
        /// <summary>
        /// These events are raised on timer, task or state-machine threads rather than on the
        /// caller's thread, and in several places while semaphore is held.
        /// </summary>
        public event EventHandler<BatteryStatus> BatteryStatusChanged;
        public event EventHandler<DeviceConnection> ConnectionStatusChanged;
        public event EventHandler DeviceOff;
        public event EventHandler<NearLinkLinkStatus> LinkQualityChanged;
        public event EventHandler<NeckloopStatus> NeckloopChanged;
        /// <summary>
        /// Requires a Connected state; reads and writes go straight to nearlink.
        /// </summary>
        public byte NumberOfRetries
        {
            get
            {
                CheckLinkEstablished();
                return nearlink.NumberOfRetries;
            }
            set
            {
                CheckLinkEstablished();
                nearlink.NumberOfRetries = value;
            }
        }

        /// <summary>
        /// Write-only setting; a false result from the nearlink throws a DeviceConnection link
        /// exception.
        /// </summary>
        public byte PreambleLength
        {
            set
            {
                lock (semaphore)
                {
                    CheckLinkEstablished();
                    if (!nearlink.SetPreambleLength(value))
                    {
                        throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Nautilus SetPreambleLength call failed.");
                    }
                }
            }
        }

        /// <summary>
        /// Attaches hiAddress to one side of the nearlink after several checks: the state must be
        /// Connected, the address must not be null, the requested side must be free, and the
        /// address must not already be used on any side. The side enum is used directly as the
        /// index into the array returned by GetConnectedHIAddresses. A NoNearlink status is
        /// reported as the programmer being off.
        /// </summary>
        public void ConnectHI(Side side, NLAddress hiAddress)
        {
            using (TraceActivity("ConnectHI, side = " + side + ", HI address = " + hiAddress))
            {
                lock (semaphore)
                {
                    CheckLinkEstablished();
                    if (hiAddress == null)
                    {
                        throw new ArgumentNullException("hiAddress must not be null!");
                    }
                    NLAddress[] addresses;
                    if (!nearlink.GetConnectedHIAddresses(out addresses))
                    {
                        throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Nautilus ConnectHI call failed.");
                    }
                    NLAddress currentAddress = addresses[(int)side];
                    if (addresses[(int)side] != null)
                    {
                        throw new InvalidOperationException("The " + side + " side is already connected to the NL Address: Vendor = 0x" + currentAddress.Vendor.ToString("X2") + " - Address = 0x" + currentAddress.Address.ToString("X8") + ".");
                    }
                    foreach (NLAddress otherAddress in addresses)
                    {
                        if (otherAddress != null && otherAddress == hiAddress)
                        {
                            throw new InvalidOperationException("The NL Address: Vendor = 0x" + otherAddress.Vendor.ToString("X2") + " - Address = 0x" + otherAddress.Address.ToString("X8") + " is already in use.");
                        }
                    }
                    ConnectHIStatus status;
                    if (!nearlink.ConnectHI(side, hiAddress, out status))
                    {
                        throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Nautilus ConnectHI call failed.");
                    }
                    if (status == ConnectHIStatus.NoNearlink)
                    {
                        throw new ALRETRAException(ExceptionCause.PowerOff, PowerOffMessage);
                    }
                    NLAddress newAddress = new NLAddress(hiAddress.Vendor, hiAddress.Address);
                    addresses[(int)side] = newAddress;
                }
            }
        }

        /// <summary>
        /// Detaches whatever is on the given side. A failed call throws a link exception, and a
        /// NoNearlink status is reported as the programmer being off.
        /// </summary>
        public void DisconnectHI(Side side)
        {
            using (TraceActivity("DisconnectHI, side = " + side))
            {
                lock (semaphore)
                {
                    CheckLinkEstablished();
                    DisconnectHIStatus status;
                    if (!nearlink.DisconnectHI(side, out status))
                    {
                        throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Nautilus DisconnectHI call failed.");
                    }
                    if (status == DisconnectHIStatus.NoNearlink)
                    {
                        throw new ALRETRAException(ExceptionCause.PowerOff, PowerOffMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the device on every call instead of returning the cached field used by the USB
        /// poll, and requires a Connected state.
        /// </summary>
        public bool IsNeckloopConnected
        {
            get
            {
                lock (semaphore)
                {
                    CheckLinkEstablished();
                    bool isNeckloopConnected;
                    if (!fittingDevice.ReadNeckloopStatus(out isNeckloopConnected))
                    {
                        throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Nautilus ReadNeckloopStatus call failed.");
                    }
                    return isNeckloopConnected;
                }
            }
        }

        public void Send(NearlinkTx request)
        {
            Send(new NearlinkTx[] { request }, false);
        }

        /// <summary>
        /// Transmits requests and discards the responses. By default up to maxOutstandingRequests
        /// requests are in flight: the inner loop fills free slots in order, then one
        /// SendReceiveComplete drains the oldest slot, so each outer pass completes one request.
        /// With a depth of 3 and 5 requests, pass 0 queues requests 0 to 2 into slots 0 to 2 and
        /// completes slot 0. Pass 1 queues request 3 into slot 0 and completes slot 1, pass 2
        /// queues request 4 into slot 1 and completes slot 2, and passes 3 and 4 only complete
        /// slots 0 and 1.
        /// </summary>
        public void Send(NearlinkTx[] requests, bool singleTransmit = false)
        {
            lock (semaphore)
            {
                CheckLinkEstablished();
                int outstandingRequests = 0;
                byte transmitQueueIndex = 0;
                byte receiveQueueIndex = 0;
                int i = 0;
                try
                {
                    for (; i < requests.Length; i++)
                    {
                        SkipNextConnectionKick = true;
                        SendReceiveAsyncStatus asyncStatus;
                        bool status;
                        NearlinkRx result;
                        NearlinkStatus errorCode;
                        if (!singleTransmit)
                        {
                            while (outstandingRequests < maxOutstandingRequests && (i + outstandingRequests) < requests.Length)
                            {
                                // The ExpectAcknowledge flag of each packet is passed to the
                                // nearlink as 0 or 1.
                                byte haveAck = Convert.ToByte(requests[i + outstandingRequests].Packet.ExpectAcknowledge);
                                status = nearlink.SendReceiveAsync(transmitQueueIndex, requests[i + outstandingRequests], haveAck, out asyncStatus);
                                HandleSendReceiveStatus(status, asyncStatus);
                                // Both indexes wrap modulo the depth and advance once per
                                // submission or completion, so the receive index always names the
                                // oldest outstanding slot.
                                transmitQueueIndex = (byte)((transmitQueueIndex + 1) % maxOutstandingRequests);
                                outstandingRequests++;
                            }
                            status = nearlink.SendReceiveComplete(receiveQueueIndex, out result, out errorCode);
                            HandleSendReceiveCompleteStatus(status, errorCode);
                            receiveQueueIndex = (byte)((receiveQueueIndex + 1) % maxOutstandingRequests);
                            outstandingRequests--;
                        }
                        else
                        {
                            // singleTransmit sends request i and waits for it before moving on.
                            // While the completion fails, the same request is resent into the next
                            // slot, up to max(1, depth - 1) sends in total: for example, at most
                            // two sends with a depth of 3 and one with a depth of 1 or 2. Only the
                            // last completion's status is passed to the error handler.
                            int messagesToSnooze = maxOutstandingRequests > 1 ? maxOutstandingRequests - 1 : 0;
                            do
                            {
                                byte haveAck = Convert.ToByte(requests[i + outstandingRequests].Packet.ExpectAcknowledge);
                                status = nearlink.SendReceiveAsync(transmitQueueIndex, requests[i], haveAck, out asyncStatus);
                                HandleSendReceiveStatus(status, asyncStatus);
                                status = nearlink.SendReceiveComplete(transmitQueueIndex, out result, out errorCode);
                                transmitQueueIndex = (byte)((transmitQueueIndex + 1) % maxOutstandingRequests);
                                if (messagesToSnooze > 0)
                                {
                                    messagesToSnooze--;
                                }
                            } while (errorCode != NearlinkStatus.Success && messagesToSnooze > 0);
                            HandleSendReceiveCompleteStatus(status, errorCode);
                        }
                    }
                }
                catch(ALRETRALinkException ex) {
                    // Adds a progress note and remaps two causes: DeviceConnection becomes
                    // RetriesExhausted and NLInterference becomes NoiseInterference. For example,
                    // a failure while completing the third of five requests with two in flight
                    // reads "Completed 2/5, Outstanding 2". Other link causes are rethrown
                    // unchanged, and ALRETRAException, such as a power-off, is not caught here.
                    string msg = ex.Message + Environment.NewLine + String.Format("Completed {0}/{1}, Outstanding {2}", i, requests.Length, outstandingRequests);
                    switch (ex.Cause) {
                    case LinkExceptionCause.DeviceConnection:
                        throw new ALRETRALinkException(LinkExceptionCause.RetriesExhausted, msg);
                    case LinkExceptionCause.NLInterference:
                        throw new ALRETRALinkException(LinkExceptionCause.NoiseInterference, msg);
                    default:
                        throw;
                    }
                }
            }
        }

        public NearlinkRx SendReceive(NearlinkTx request)
        {
            return SendReceive(new NearlinkTx[] {request}, false)[0];
        }

        /// <summary>
        /// Uses the same pipelining as Send, always asking for an acknowledge, and collects the
        /// responses. Completions are drained in transmit order, so results[k] holds the response
        /// to requests[k].
        /// </summary>
        public NearlinkRx[] SendReceive(NearlinkTx[] requests, bool singleTransmit = false)
        {
            lock (semaphore)
            {
                CheckLinkEstablished();
                int outstandingRequests = 0;
                byte transmitQueueIndex = 0;
                byte receiveQueueIndex = 0;
                int i = 0;
                SendReceiveAsyncStatus asyncStatus;
                bool status;
                NearlinkRx result;
                NearlinkStatus errorCode;
                NearlinkRx[] results = new NearlinkRx[requests.Length];
                try
                {
                    while (i < requests.Length)
                    {
                        SkipNextConnectionKick = true;
                        if (!singleTransmit)
                        {
                            while (outstandingRequests < maxOutstandingRequests && (i + outstandingRequests) < requests.Length)
                            {
                                status = nearlink.SendReceiveAsync(transmitQueueIndex, requests[i + outstandingRequests], 1, out asyncStatus);
                                HandleSendReceiveStatus(status, asyncStatus);
                                transmitQueueIndex = (byte)((transmitQueueIndex + 1) % maxOutstandingRequests);
                                outstandingRequests++;
                            }
                            status = nearlink.SendReceiveComplete(receiveQueueIndex, out result, out errorCode);
                            HandleSendReceiveCompleteStatus(status, errorCode);
                            receiveQueueIndex = (byte)((receiveQueueIndex + 1) % maxOutstandingRequests);
                            outstandingRequests--;
                        }
                        else
                        {
                            int messagesToSnooze = maxOutstandingRequests > 1 ? maxOutstandingRequests - 1 : 0;
                            do
                            {
                                status = nearlink.SendReceiveAsync(transmitQueueIndex, requests[i], 1, out asyncStatus);
                                HandleSendReceiveStatus(status, asyncStatus);
                                status = nearlink.SendReceiveComplete(transmitQueueIndex, out result, out errorCode);
                                transmitQueueIndex = (byte)((transmitQueueIndex + 1) % maxOutstandingRequests);
                                if (messagesToSnooze > 0)
                                {
                                    messagesToSnooze--;
                                }
                            } while (errorCode != NearlinkStatus.Success && messagesToSnooze > 0);
                            HandleSendReceiveCompleteStatus(status, errorCode);
                        }
                        // i advances only after a response is stored, so the progress count in an
                        // error message equals the number of responses already collected.
                        results[i++] = result;
                    }
                }
                catch (ALRETRALinkException ex) {
                    string msg = ex.Message + Environment.NewLine + String.Format("Completed {0}/{1}, Outstanding {2}", i, requests.Length, outstandingRequests);
                    switch (ex.Cause) {
                    case LinkExceptionCause.DeviceConnection:
                        throw new ALRETRALinkException(LinkExceptionCause.RetriesExhausted, msg);
                    case LinkExceptionCause.NLInterference:
                        throw new ALRETRALinkException(LinkExceptionCause.NoiseInterference, msg);
                    default:
                        throw;
                    }
                }
                return results;
            }
        }

        /// <summary>
        /// Sends one request through slot 0 and collects up to 8 responses by completing slot 0
        /// repeatedly. A successful call that reports NoMoreRetries ends the collection early
        /// without an error, while any other failure flushes and throws. For example, three
        /// responses followed by NoMoreRetries return an array of three, and NoMoreRetries on the
        /// first completion returns an empty array.
        /// </summary>
        public NearlinkRx[] SendReceiveMultiple(NearlinkTx request)
        {
            lock (semaphore)
            {
                CheckLinkEstablished();
                SkipNextConnectionKick = true;
                SendReceiveAsyncStatus asyncStatus;
                bool status = nearlink.SendReceiveAsync(0, request, 8, out asyncStatus);
                HandleSendReceiveStatus(status, asyncStatus);
                List<NearlinkRx> receives = new List<NearlinkRx>();
                NearlinkRx response;
                NearlinkStatus errorCode;
                do
                {
                    status = nearlink.SendReceiveComplete(0, out response, out errorCode);
                    if (status && errorCode == NearlinkStatus.NoMoreRetries)
                    {
                        break;
                    }
                    HandleSendReceiveCompleteStatus(status, errorCode);
                    receives.Add(response);
                } while (receives.Count < 8);
                return receives.ToArray();
            }
        }

        /// <summary>
        /// Blocking connect. Under the lock it opens the active device if it is closed, returns at
        /// once when not Disconnected, chooses USB over Bluetooth, checks the mode, versions and
        /// self-test, and fires the connect trigger. USB entry runs to completion inside Fire.
        /// Bluetooth stops in BtConnect, so the caller waits for BtConnectExit to set
        /// connectionEvent. Finally, if the state is not Connected, the machine is sent back to
        /// Disconnected and the stored exception, or a generic link error, is thrown.
        /// </summary>
        public void Connect()
        {
            bool needsToWaitForBT = false;

            using (TraceActivity("Connect")) {
                lock (semaphore) {
                    ConnectException = null;
                    Triggers whichConnect;

                    // The device is opened before the state check, so even a call that returns
                    // early leaves it open.
                    if (cosmosDevice != null && cosmosDevice.IsOpen == false) {
                        try {
                            cosmosDevice.Open();
                        }
                        catch (IOException exception) {
                            throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, exception.Message);
                        }
                    }

                    // Any Connecting or Connected substate counts as in progress or done, and the
                    // call returns without error.
                    if (fsm.IsInState(States.Disconnected) == false) {
                        return; //already connected
                    }

                    /* We need either a USB or BT device */
                    if (btDevice == null && usbDevice == null) {
                        throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "No device detected");
                    }

                    if (usbDevice != null) {
                        cosmosDevice = usbDevice;
                        whichConnect = Triggers.UsbConnect;
                    }
                    else {
                        cosmosDevice = btDevice;
                        whichConnect = Triggers.BtConnect;
                    }
                    fittingDevice = cosmosDevice.Fitting;
                    nearlink = fittingDevice.GetFitting();
                    // A null nearlink throws WrongMode before any trigger is fired, so the state
                    // stays Disconnected.
                    if (nearlink == null) {
                        throw new ALRETRAException(ExceptionCause.WrongMode, "Programmer is not in correct mode");
                    }
                    // Flush the queue - a bit of a hack, but only used for connection and nothing really should be in the queue anyway
                    nearlink.Flush();

                    // check protocol versions across multiple devices in a proxied connection
                    CheckCompatible();

                    // check to make sure we don't have an error on the device
                    CheckSelfTest();

                    // fire the trigger        
                    connectionEvent.Reset();

                    try {
                        fsm.Fire(whichConnect);
                        // The wait happens outside the lock because each callback that can leave
                        // BtConnect needs semaphore to fire its trigger. If no link event arrives,
                        // ConnectTimer's Timeout leaves BtConnect after 5500 ms and the exit
                        // action sets connectionEvent.
                        if (fsm.IsInState(States.BtConnect)) needsToWaitForBT = true;
                    }
                    catch (Exception exception) {
                        ConnectException = exception;
                    }
                }

                // BT Connects don't complete until BT gets disconnected or connected
                if (needsToWaitForBT) {
                    // Wait for connection to Bluetooth before going on
                    connectionEvent.WaitOne();
                    //At this point the BtConnect state has been left:
                    //ConnectTimer_Elapsed() ..or.. BtConnectionChanged() ..or.. DeviceRemoved()
                }

                lock (semaphore) {
                    if (fsm.IsInState(States.Connected)) {
                        return; //connected
                    }
                    else {
                        Exception exceptionToThrow = ConnectException; //Keep the original exception rather than replacing it with "Could not connect..."
                        if (exceptionToThrow == null) {
                            exceptionToThrow = new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Could not connect to programmer");
                        }
                        // Sends any remaining Connecting substate back to Disconnected, whose
                        // entry action drops a partial session or Bluetooth link.
                        fsm.Fire(Triggers.Disconnect);

                        throw exceptionToThrow;
                    }
                }
            }
        }

        /// <summary>
        /// Fires Disconnect from whatever state is current. Only an active Bluetooth connection
        /// that reads as connected makes the call wait, for at most 1000 ms, for disconnectEvent.
        /// BtConnectionChanged sets it on link-down and DeviceRemoved on dongle removal, and both
        /// need the lock that the wait has already released.
        /// </summary>
        public void Disconnect()
        {
            bool isConnected = false;
            using (TraceActivity("Disconnect")) {
                lock (semaphore) {
                    DeviceConnection connection;
                    if (cosmosDevice != null &&
                        cosmosDevice == btDevice &&
                        fittingDevice.ReadConnectionStatus(out connection) &&
                        connection.connected) {
                        isConnected = true;
                        disconnectEvent.Reset();
                    }
                    fsm.Fire(Triggers.Disconnect);
                }
                if (isConnected != false) {
                    disconnectEvent.WaitOne(1000);
                }
            }
        }

        /// <summary>
        /// Returns "None" when no device is active; otherwise it returns the active fitting's
        /// transport name, which is "USB" for the cable.
        /// </summary>
        public string GetTransportName() {
            lock (semaphore) {
                if (fittingDevice == null) {
                    return "None";
                }
                return fittingDevice.GetTransportName();
            }
        }

        /// <summary>
        /// Needs only an active device, not a connection.
        /// </summary>
        public string ReadProductName()
        {
            lock (semaphore) {
                if (cosmosDevice == null) {
                    throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "No device detected");
                }
                string product;
                if (!cosmosDevice.GetProduct(out product)) {
                    throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Nautilus communication error.");
                }

                return product;
            }
        }

        public Version ReadFirmwareVersion()
        {
            lock (semaphore) {

                if (cosmosDevice == null)
                {
                    throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "No device detected");
                }
                Version firmware;

                //if connecting with BT through proxy, we need to get the proxied device firmware version, otherwise cosmos dev will always read zero for BT.
                ICosmosDevice usedDevice = cosmosDevice;
                // For a proxy device this requires Connected, while a direct device can be read in
                // any state once it is active.
                if (cosmosDevice is IProxyDevice) 
                {
                    CheckLinkEstablished();
                    usedDevice = ((IProxyDevice)cosmosDevice).GetProxiedDevice();
                }

                if (!usedDevice.GetFirmwareVersion(out firmware))
                {
                    throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Nautilus communication error.");
                }

                return firmware;
            }
        }

        /// <summary>
        /// Follows the same device selection as ReadFirmwareVersion, but reads the board string.
        /// </summary>
        public string ReadHardwareVersion()
        {
            lock (semaphore) {
                if (cosmosDevice == null) {
                    throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "No device detected");
                }
                string hardware;

                //if connecting with BT through proxy, we need to get the proxied device hardware version, otherwise cosmos dev will always read zero for BT.
                ICosmosDevice usedDevice = cosmosDevice;
                if (cosmosDevice is IProxyDevice) {
                    CheckLinkEstablished();
                    usedDevice = ((IProxyDevice)cosmosDevice).GetProxiedDevice();
                }

                if (!usedDevice.GetBoard(out hardware)) {
                    throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Nautilus communication error.");
                }

                return hardware;
            }
        }

        public int ReadSerialNumber()
        {
            // read from the class so we know the value even if the device is
            // not connected
            return serial;
        }


        /// <summary>
        /// Requires Connected; a failed read throws a link exception. The USB battery poll also
        /// uses it.
        /// </summary>
        public BatteryStatus ReadBatteryStatus()
        {
            lock (semaphore) {
                CheckLinkEstablished();
                BatteryStatus status;
                if (!fittingDevice.ReadBatteryStatus(out status)) {
                    throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Nautilus ReadBatteryStatus call failed.");
                }

                return status;
            }
        }

        /// <summary>
        /// Outside Connected it returns disconnected with quality 0 without reading the device; it
        /// also returns that default when fittingDevice is null.
        /// </summary>
        public DeviceConnection ReadConnectionStatus()
        {
            lock (semaphore)
            {
                DeviceConnection status = new DeviceConnection();
                status.connected = false;
                status.linkQuality = 0;
                if (!fsm.IsInState(States.Connected)) return status;
                if (fittingDevice != null && !fittingDevice.ReadConnectionStatus(out status))
                {
                    throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Nautilus ReadConnectionStatus call failed");
                }
                return status;
            }
        }

        /// <summary>
        /// Requires Connected and reads the quality of the given side from the nearlink; a false
        /// result throws.
        /// </summary>
        public NearLinkLinkStatus ReadLinkQuality(Side side)
        {
            lock (semaphore)
            {
                CheckLinkEstablished();
                NearLinkLinkStatus status = new NearLinkLinkStatus();
                if (!nearlink.ReadLinkQuality(side, out status)) {
                    throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Nautilus ReadLinkQuality call failed");
                }
                return status;
            }
        }

        /// <summary>
        /// The dongle queries go to btDevice directly, without the lock or a connection check. They
        /// return null, or 0 for the serial number, when no dongle is known, and throw when the
        /// read fails.
        /// </summary>
        public Version ReadDongleFirmwareVersion()
        {
            if (btDevice == null) return null;
            
            Version firmware;
            if (!btDevice.GetFirmwareVersion(out firmware))
            {
                throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Nautilus communication error.");
            }
            return firmware;
        }

        public string ReadDongleHardwareVersion()
        {
            if (btDevice == null) return null;

            string hardware;
            if (!btDevice.GetBoard(out hardware))
            {
                throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Nautilus communication error.");
            }
            return hardware;
        }

        public int ReadDongleSerialNumber()
        {
            if (btDevice == null) return 0;

            int serialNumber;
            if (!btDevice.GetSerialNumber(out serialNumber))
            {
                throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Nautilus communication error.");
            }
            return serialNumber;
        }

        public ICosmosDevice CosmosDevice {
            get {
                return cosmosDevice;
            }

        }

        /// <summary>
        /// Forwards to the active device; with no active device the call throws
        /// NullReferenceException.
        /// </summary>
        public void TestSetWLPdll_to_deviceProtocolVersion(Version version)
        {
            cosmosDevice.TestSetdll_to_deviceProtocolVersion(version);
        }

        private void OnTransition(StateMachine<States, Triggers>.Transition CurrentTransition)
        {
            PrintTransitions(CurrentTransition);
        }

        /// <summary>
        /// Shared message for every status that is reported as ExceptionCause.PowerOff.
        /// </summary>
        const string PowerOffMessage = "The programmer has been turned off";

        #region ForTestPurpose
        /// <summary>
        /// Exposes the battery timer and the transport handles to tests.
        /// </summary>
        public Timer GetBatteryLevelPollingTimer()
        {
            return BatteryLevelPollingTimer;
        }
        public ICosmosDevice GetBtDevice()
        {
            return btDevice;
        }
        public ICosmosDevice GetUsbDevice()
        {
            return usbDevice;
        }
        #endregion ForTestPurpose

        #region AncillaryFeatures
        // returns true if each part of the Nautilus interface version is at least {major.minor.build} = {1.2.9}
        public bool SupportsConnectionKicker()
        {
            Version version;
            if (!cosmosDevice.GetProtocolVersion(out version))
            {
                throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Getdll_to_deviceProtocolVersion Nautilus call failed.");
            }
            if (version.Major < 1)
            {
                return false;
            }
            if (version.Minor < 2)
            {
                return false;
            }
            if (version.Build < 9)
            {
                return false;
            }
            return true;
        }
        #endregion AncillaryFeatures

#endregion Device Interface

        #region Trace

        [Conditional("TRACE")]
        private static void TraceInfo(string format, params object[] args) {
            TraceService.Get("Galmeria.Nebula.Programmer.WirelessProgrammerDevice").Information(0, format, args);
        }

        [Conditional("TRACE")]
        private static void TraceWarn(string message) {
            TraceService.Get("Galmeria.Nebula.Programmer.WirelessProgrammerDevice").Warning(0, message);
        }

        /// <summary>
        /// Returns a disposable scope, used in using blocks around Connect, Disconnect and the HI
        /// calls.
        /// </summary>
        private static TraceActivity TraceActivity(string message) {
            return new TraceActivity("Galmeria.Nebula.Programmer.WirelessProgrammerDevice", message);
        }

        private static TraceWaiter TraceWaiter(string message) {
            return new TraceWaiter("Galmeria.Nebula.Programmer.WirelessProgrammerDevice", message);
        }

        #endregion
    }
}
