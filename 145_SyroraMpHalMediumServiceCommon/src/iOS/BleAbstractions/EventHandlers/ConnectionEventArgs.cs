/*
 * Pairs a peripheral with a ConnectionEventType for the central manager's ConnectionEventDidOccur
 * event; both are set once in the constructor.
 */
using System;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Enums;

namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers
{
    public class ConnectionEventArgs : EventArgs
    {
        public IPeripheral Peripheral { get; }
        public ConnectionEventType ConnectionEvent { get; }

        public ConnectionEventArgs(IPeripheral peripheral, ConnectionEventType connectionEvent)
        {
            Peripheral = peripheral;
            ConnectionEvent = connectionEvent;
        }
    }
}
