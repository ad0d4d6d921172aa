/*
 * Two immutable event argument types carry Bluetooth broadcast data from the receiver decorator to
 * its subscribers, such as the bonded peripherals status service. The first carries a per-address
 * connection event with previous and current profile states as plain ints. The second carries a
 * received action with an optional bond state and an optional adapter state.
 */
#nullable enable annotations

using System;

namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
    public class BluetoothBroadcastConnectedStateEventArgs : EventArgs
    {
        /// <summary>
        /// For HaConnectionChanged the state ints are meaningful; for the two Acl events the status
        /// service reads only EventState and DeviceAddress.
        /// </summary>
        public enum EventStates
        {
            HaConnectionChanged,
            AclConnected,
            AclDisconnected

        }

        /// <summary>
        /// Values of <see cref="PreviousState"/> and <see cref="CurrentState"/> (the platform's profile connection states).
        /// </summary>
        public static class ConnectedState
        {
            public const int Disconnected = 0;
            /// <summary>
            /// Alias of Disconnected with the same value 0, so either spelling compares equal.
            /// </summary>
            public const int DisConnected = Disconnected;
            public const int Connecting = 1;
            public const int Connected = 2;
            public const int Disconnecting = 3;
        }

        public EventStates EventState { get; }
        public string DeviceAddress { get; }
        /// <summary>
        /// Plain ints rather than an enum, compared against the ConnectedState constants; the
        /// status service tests the literals 2 and 0 directly.
        /// </summary>
        public int PreviousState { get; }
        public int CurrentState { get; }

        public BluetoothBroadcastConnectedStateEventArgs(EventStates eventState, string deviceAddress, int previousState, int currentState)
        {
            EventState = eventState;
            DeviceAddress = deviceAddress;
            PreviousState = previousState;
            CurrentState = currentState;
        }
    }

    public class BluetoothBroadcastReceiverReceivedEventArgs : EventArgs
    {
        public BluetoothBroadcastReceiverReceivedAction Action { get; }
        public string DeviceAddress { get; }
        /// <summary>
        /// Nullable; a null BluetoothAdapterState compares unequal to BluetoothState.Off, so the
        /// status service ignores such events.
        /// </summary>
        public BluetoothBond? BondState { get; }
        public BluetoothState? BluetoothAdapterState { get; }

        public BluetoothBroadcastReceiverReceivedEventArgs(BluetoothBroadcastReceiverReceivedAction action,
                                                           string deviceAddress,
                                                           BluetoothBond? bondState,
                                                           BluetoothState? bluetoothAdapterState)
        {
            Action = action;
            DeviceAddress = deviceAddress;
            BondState = bondState;
            BluetoothAdapterState = bluetoothAdapterState;
        }
    }
}
