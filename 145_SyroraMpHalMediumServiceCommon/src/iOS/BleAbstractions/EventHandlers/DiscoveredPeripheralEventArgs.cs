/*
 * Carries a discovered peripheral, its string-keyed advertisement data and its signal strength for
 * the DiscoveredPeripheral event. Its properties are settable, so a handler can change what later
 * handlers of the same event see.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers
{
    public class DiscoveredPeripheralEventArgs : EventArgs
    {
        public DiscoveredPeripheralEventArgs(IPeripheral peripheral, Dictionary<string, object> advertisementData, int rSSI)
        {
            RSSI = rSSI;
            AdvertisementData = advertisementData;
            Peripheral = peripheral;
        }

        public int RSSI { get; set; }

        public Dictionary<string, object> AdvertisementData { get; set; }

        public IPeripheral Peripheral { get; set; }
    }
}
