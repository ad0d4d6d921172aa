/*
 * Immutable event data pairing a port with its new Bluetooth bonding state; both values are fixed
 * at construction and exposed read-only.
 */
using System;

namespace Syrora.MpHal.MediumService
{
    public class BleBondingStateChangedEventArgs : EventArgs
    {
        public BleBondingStateChangedEventArgs(string port, BluetoothBond bondingState)
        {
            Port = port;
            BondingState = bondingState;
        }

        public string Port { get; }

        public BluetoothBond BondingState { get; }
    }
}
