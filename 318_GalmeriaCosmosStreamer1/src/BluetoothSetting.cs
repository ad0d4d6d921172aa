/*
 * Holds an integer address with a sequence of integer values; the constructor stores both
 * references as passed, and they cannot be reassigned outside the class.
 */
using System.Collections.Generic;

namespace Galmeria.Cosmos.Streamer1
{
    public class BluetoothSetting
    {
        public int Address { get; private set; }
        public IEnumerable<int> Values { get; private set; }
        public BluetoothSetting(int address, IEnumerable<int> values)
        {
            this.Address = address;
            this.Values = values;
        }
    }
}
