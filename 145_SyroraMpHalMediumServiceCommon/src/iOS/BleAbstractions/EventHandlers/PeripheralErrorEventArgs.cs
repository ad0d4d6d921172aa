/*
 * Pairs a peripheral with an error for the central manager's disconnect and failed-connection
 * events; both values are fixed at construction.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers
{
    public class PeripheralErrorEventArgs : EventArgs
    {
        public PeripheralErrorEventArgs(IPeripheral peripheral, IPeripheralError error)
        {
            Peripheral = peripheral;
            Error = error;
        }
        
        public IPeripheral Peripheral { get; }
        
        public IPeripheralError Error { get; }
    }
}
