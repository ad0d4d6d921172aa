/*
 * Carries the peripheral for the central manager's ConnectedPeripheral event, fixed at
 * construction.
 */
using System;

namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers
{
    public class PeripheralEventArgs : EventArgs
    {
        public IPeripheral Peripheral { get; }

        public PeripheralEventArgs(IPeripheral peripheral)
        {
            Peripheral = peripheral;
        }
    }
}
