/*
 * Immutable event data reporting a Bluetooth device's port, its name and whether it is now
 * connected; all three values are set once in the constructor.
 */
using System;

namespace Syrora.MpHal.MediumService
{
    public class BleStateChangedEventArgs : EventArgs
    {
        public BleStateChangedEventArgs(string port, string name, bool connected)
        {
            Port = port;
            Name = name;
            Connected = connected;
        }

        public string Port { get; }

        public string Name { get; }

        public bool Connected { get; }
    }
}
