/*
 * Event data carrying only the new value bytes, with no handle.
 */
using System;

namespace Galmeria.Cosmos
{
    public class GattValueChangedEventArgs : EventArgs
    {
        public byte[] value;
    }
}
