/*
 * Event data pairing a GATT attribute handle with its new value bytes.
 */
using System;

namespace Galmeria.Cosmos
{
    public class GattCharacteristicValueChangedEventArgs : EventArgs
    {
        public ushort handle;
        public byte[] value;
    }
}
