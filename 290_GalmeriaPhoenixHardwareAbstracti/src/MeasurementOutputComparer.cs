/*
 * Treats two MeasurementOutput objects as equal when side and input level match, ignoring all
 * other data. A null on either side is never equal. The hash uses the same side-and-level formula
 * as MeasurementEntry.
 */
using System.Collections.Generic;
using Gallavia.Speechmap;
// using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class MeasurementOutputComparer : IEqualityComparer<MeasurementOutput>
    {
        public bool Equals(MeasurementOutput x, MeasurementOutput y)
        {
            if (x is null || y is null)
            {
                return false;
            }

            if (ReferenceEquals(x, y))
            {
                return true;
            }

            return x.Side == y.Side && x.InputLevel == y.InputLevel;
        }

        public int GetHashCode(MeasurementOutput obj)
        {
            return ((int)obj.Side * 397) ^ (int)obj.InputLevel;
        }
    }
}
