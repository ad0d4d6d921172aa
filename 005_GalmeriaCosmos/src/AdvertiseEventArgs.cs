/*
 * Event data for one received advertising or scan response report: its type, current and permanent
 * addresses, signal strength, raw data bytes and bonding state.
 */
using System;

namespace Galmeria.Cosmos
{
    public enum BLEAdvertisingEventType : byte
    {
        ConnectableUndirected    = 0b00,
        ConnectableDirected      = 0b01,
        Discoverable             = 0b10,
        NonConnectable           = 0b11,
        ScanResponse             = 0b100,
    }

    public class AdvertiseEventArgs : EventArgs
    {
        public BLEAdvertisingEventType type;
        public BdAddr currentAddress;
        public BdAddr permanentAddress;
        public sbyte rssi;
        public byte[] data;
        public bool isBonded;
    }
}
