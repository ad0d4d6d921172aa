/*
 * Tracks whether BLE scanning is inactive, active or suspended, and rewrites outgoing command
 * batches to match. OnExecuteCommand sends each command of an action through HandleCommand. That
 * step drops a repeated start, or, when a connect targets an unconnected device during a scan,
 * puts a stop-scanning command ahead of the connect and suspends. OnResponse lets a suspended
 * state watch for connection responses. Once every awaited device has connected, and subject to
 * the scan window check, it returns a new start-scanning command and goes back to inactive. Both
 * paths read and replace scannerState inside criticalSection.
 */
namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.CommandResponseFilters
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading;
    using Syrora.MpHal.LoggingInterface;
    using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
    using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands;
    using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;
    using Syrora.MpHal.MediumService.Common.Android.Utils;

    public class ScanningStateTrackingFilter : IScanningStateTrackingFilter
    {
        private readonly ILogger? logger;
        /// <summary>
        /// Replaced as a whole on each transition. The one shared mutable part is the
        /// awaited-device set that an active state passes on to its suspended state.
        /// </summary>
        private ScannerState scannerState = InactiveState;
        /// <summary>
        /// Binary semaphore that serialises HandleCommand and OnResponse. Once Dispose has run,
        /// Wait throws ObjectDisposedException.
        /// </summary>
        private readonly SemaphoreSlim criticalSection = new (1);

        public ScanningStateTrackingFilter(ILoggerProvider? loggerProvider)
        {
            // Null when no provider is given. Every log call below uses ?., so logging is
            // optional.
            this.logger = loggerProvider?.GetLogger(this.GetType().ToString());
        }

        private static readonly ScannerState InactiveState = new ScannerStateInactive();

        /// <summary>
        /// Applies one command to the state and decides whether to re-add it to filteredAction. The
        /// lock is taken per command, so a response or another batch can interleave between the
        /// commands of one action.
        /// </summary>
        private void HandleCommand(IExecuteAction filteredAction, BluetoothCommand command)
        {
            // Note for understanding: All conditions on actions are added such that the same action is added back to the list
            this.criticalSection.Wait();
            try
            {
                // Any command type not matched below passes through unchanged and leaves the state
                // as it is.
                var addActionToQueue = true;
                switch (command)
                {
                    // Start while inactive moves to active and keeps this command for the later
                    // stop and restart. A second start while active is dropped. While suspended it
                    // is logged as an error but still queued, and the state stays suspended.
                    case StartScanningCommand startScanningCommand:
                        (var state, addActionToQueue) = this.scannerState.Match<(ScannerState, bool)>(
                            whenInactive: a =>
                            {
                                this.logger?.Debug(() => "[ScanningStateTracker] Start scanning received - moving to active state.");
                                return (new ScannerStateActive(startScanningCommand), true);
                            },
                            whenActive: a =>
                            {
                                this.logger?.Debug(() => "[ScanningStateTracker] Received start scanning when scanning is in progress - ignoring second start scan.");
                                return (a, false);
                            },
                            whenSuspended: a =>
                            {
                                this.logger?.Error($"[ScanningStateTracker] Received start scanning when scanning is suspended.");
                                return (a, true);
                            });

                        this.scannerState = state;

                        break;
                    // Stop is always queued and resets to inactive from any state, discarding any
                    // awaited-device set.
                    case StopScanningCommand _:
                        this.logger?.Debug(() => "[ScanningStateTracker] Stop scanning received - moving to inactive state.");
                        this.scannerState = InactiveState;
                        break;
                    // Connect while inactive is queued as is. While suspended, the device joins
                    // the awaited set and the connect is queued.
                    case ConnectCommand connectCommand:
                        (state, addActionToQueue) = this.scannerState.Match<(ScannerState, bool)>(
                            whenInactive: s => (s, true),
                            whenActive: a =>
                            {
                                if (!connectCommand.Device.IsConnected)
                                {
                                    this.logger?.Debug(
                                        () => "[ScanningStateTracker] Connect command received when scanning - trying to suspend the scan.");
                                    // The awaited set is shared with the new suspended state, so
                                    // devices awaited earlier stay awaited.
                                    var newState = a.SuspendUntilDeviceIsDetected(connectCommand.Device);
                                    // The connect is added here and the flag is returned false, so
                                    // it is not added a second time. The stop is then put at the
                                    // head after it, so the stop comes first.
                                    filteredAction.AddCommandAtHead(connectCommand);
                                    filteredAction = this.AddSuspendScanningActionAtHead(filteredAction, a.StartScanningCommand);
                                    return (newState, false);
                                }

                                this.logger?.Debug(() => "[ScanningStateTracker] Connect command received when scanning - but not suspending the scan as the device is already connected.");
                                return (a, true);
                            },
                            whenSuspended: a => (a.SuspendUntilDeviceIsDetected(connectCommand.Device), true));

                        this.scannerState = state;

                        break;
                }

                // Re-adds the command unless a branch above has already added it or chose to drop
                // it.
                if (addActionToQueue)
                {
                    filteredAction.AddCommandAtHead(command);
                }
            }
            finally
            {
                this.criticalSection.Release();
            }
        }

        /// <summary>
        /// Builds a new action instead of changing the one passed in, and handles the commands in
        /// their original order.
        /// </summary>
        public IExecuteAction OnExecuteCommand(IExecuteAction action)
        {
            // Make a copy of the list in case we are sending more commands; in which case we need to enqueue sendAction.
            var filteredAction = new ExecuteAction();
            foreach (var command in action.Commands)
            {
                this.HandleCommand(filteredAction, command);
            }

            return filteredAction;
        }

        /// <summary>
        /// Only a suspended state reacts to responses. Inactive and active return None and keep
        /// their state.
        /// </summary>
        public Alternative<BluetoothCommand> OnResponse(IBluetoothResponse response)
        {
            var noneCommand = Alternative.None<BluetoothCommand>();
            this.criticalSection.Wait();
            try
            {
                (var bluetoothCommand, var state) = this.scannerState.Match<(Alternative<BluetoothCommand>, ScannerState)>(
                    whenInactive: s => (noneCommand, s),
                    whenActive: s => (noneCommand, s),
                    whenSuspended: s => s.OnResponse(response));
                this.scannerState = state;
                return bluetoothCommand;
            }
            finally
            {
                this.criticalSection.Release();
            }
        }

        /// <summary>
        /// Reads scannerState without taking criticalSection and passes the device to the current
        /// state.
        /// </summary>
        public void DeviceDiscovered(IBleDevice device)
        {
            this.scannerState.DeviceDiscovered(device);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.criticalSection.Dispose();
            }
        }

        /// <summary>
        /// The stop targets the same scanner that the active start used.
        /// </summary>
        private IExecuteAction AddSuspendScanningActionAtHead(IExecuteAction currentAction, StartScanningCommand originalScanningCommand)
        {
            var stopScanningCommand = new StopScanningCommand(originalScanningCommand.Scanner);
            var action = currentAction.AddCommandAtHead(stopScanningCommand);
            return action;
        }

        /// <summary>
        /// Match gives exhaustive dispatch: the caller supplies one handler per state, and each
        /// state invokes exactly one of them.
        /// </summary>
        private abstract class ScannerState
        {
            public virtual void DeviceDiscovered(IBleDevice device)
            {
            }

            public abstract T Match<T>(Func<ScannerStateInactive, T> whenInactive, Func<ScannerStateActive, T> whenActive, Func<SuspendedScanningState, T> whenSuspended);
        }

        private class ScannerStateInactive : ScannerState
        {
            public override T Match<T>(Func<ScannerStateInactive, T> whenInactive, Func<ScannerStateActive, T> whenActive, Func<SuspendedScanningState, T> whenSuspended)
            {
                return whenInactive(this);
            }
        }

        /// <summary>
        /// A fresh awaited-device set is created on each move from inactive to active.
        /// </summary>
        private class ScannerStateActive : ScannerState
        {
            /// <summary>
            /// Keyed by device address, so a device connected again does not add a
            /// second entry.
            /// </summary>
            private readonly ConcurrentDictionary<string, IBleDevice> devicesToWaitFor;

            public ScannerStateActive(StartScanningCommand startScanningCommand)
            {
                this.StartScanningCommand = startScanningCommand;
                this.devicesToWaitFor = new ConcurrentDictionary<string, IBleDevice>();
            }

            public StartScanningCommand StartScanningCommand { get; }

            public override void DeviceDiscovered(IBleDevice device)
            {
            }

            /// <summary>
            /// Adds the device, or keeps the existing entry for that address. It returns a
            /// suspended state sharing this dictionary and start command, so a later restart reuses
            /// the same scanner, adapter and limitation.
            /// </summary>
            public SuspendedScanningState SuspendUntilDeviceIsDetected(IBleDevice device)
            {
                this.devicesToWaitFor.TryAdd(device.Address, device);
                return new SuspendedScanningState(this.devicesToWaitFor, this.StartScanningCommand);
            }

            public override T Match<T>(Func<ScannerStateInactive, T> whenInactive, Func<ScannerStateActive, T> whenActive, Func<SuspendedScanningState, T> whenSuspended)
            {
                return whenActive(this);
            }
        }

        /// <summary>
        /// Holds a reference to the set created by the active state, not a copy.
        /// </summary>
        private sealed class SuspendedScanningState : ScannerState
        {
            private readonly ConcurrentDictionary<string, IBleDevice> devicesToWaitFor;

            public SuspendedScanningState(ConcurrentDictionary<string, IBleDevice> devicesToWaitFor, StartScanningCommand startScanningCommand)
            {
                this.StartScanningCommand = startScanningCommand;
                this.devicesToWaitFor = devicesToWaitFor;
            }

            private StartScanningCommand StartScanningCommand { get; }

            public SuspendedScanningState SuspendUntilDeviceIsDetected(IBleDevice device)
            {
                this.devicesToWaitFor.TryAdd(device.Address, device);
                return this;
            }

            public override void DeviceDiscovered(IBleDevice device)
            {
            }

            /// <summary>
            /// Only a Connected ConnectionStateChangeResponse counts. Example: awaiting {A, B}, A
            /// connects, leaving {B} and returning None. Then B connects and the set is empty. If
            /// IsWithinWindow5Times() is false, a new StartScanningCommand is returned with an
            /// inactive state; if it is true, the state stays suspended with an empty set.
            /// </summary>
            public (Alternative<BluetoothCommand>, ScannerState) OnResponse(IBluetoothResponse response)
            {
                if (response is ConnectionStateChangeResponse { ProfileState: BluetoothProfileState.Connected } connectResponse)
                {
                    // An address not in the set is simply not removed. Any device connecting while
                    // the set is already empty still runs the check below.
                    this.devicesToWaitFor.TryRemove(connectResponse.GattConnection.Device.Address, out _);
                    if (this.devicesToWaitFor.IsEmpty && !this.StartScanningCommand.ScanWindowLimitation.IsWithinWindow5Times())
                    {
                        var command = new StartScanningCommand(this.StartScanningCommand.Scanner, this.StartScanningCommand.Adapter, this.StartScanningCommand.ScanWindowLimitation, true);
                        // Returns inactive, not active. The tracker becomes active again only if
                        // this start command comes back through OnExecuteCommand.
                        return (Alternative.Some<BluetoothCommand>(command), new ScannerStateInactive());
                    }
                }

                return (Alternative.None<BluetoothCommand>(), this);
            }

            public override T Match<T>(Func<ScannerStateInactive, T> whenInactive, Func<ScannerStateActive, T> whenActive, Func<SuspendedScanningState, T> whenSuspended)
            {
                return whenSuspended(this);
            }
        }
    }
}
