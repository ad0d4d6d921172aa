/*
 * Compares MeasurementEntry values through the entry's own Equals and GetHashCode. Any null
 * argument, even two nulls, compares as unequal.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    class MeasurementEntryEqualityComperer : IEqualityComparer<MeasurementEntry>
    {
        public bool Equals(MeasurementEntry x, MeasurementEntry y)
        {
            if (x is null || y is null)
            {
                return false;
            }

            return x.Equals(y);
        }

        public int GetHashCode(MeasurementEntry obj)
        {
            return obj.GetHashCode();
        }
    }
}
