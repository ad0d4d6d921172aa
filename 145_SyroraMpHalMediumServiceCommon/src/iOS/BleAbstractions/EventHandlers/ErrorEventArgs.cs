/*
 * Carries an error as the payload of the peripheral's service-discovery and characteristic-write
 * events.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers
{
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(IPeripheralError error)
        {
            Error = error;
        }
        
        public IPeripheral Peripheral { get; }
        
        public IPeripheralError Error { get; }
    }
}
