/*
 * A key that pairs a side with an input level, used as a dictionary key by MeasurementSession. Two
 * entries are equal when both side and level match, and the hash mixes both fields so that equal
 * entries hash alike.
 */
using System;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    class MeasurementEntry : IEquatable<MeasurementEntry>
    {
        public MeasurementEntry(StrictSide side, LevelId level)
        {
            Side = side;
            InputLevel = level;
        }

        public StrictSide Side { get; }

        public LevelId InputLevel { get; }

        public bool Equals(MeasurementEntry other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Side == other.Side && InputLevel == other.InputLevel;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact-type check means an instance of a derived type never equals a base
            // instance, even with the same side and level.
            return obj.GetType() == GetType() && Equals((MeasurementEntry)obj);
        }

        public override int GetHashCode()
        {
            // Both fields feed the hash, so entries that differ only by side or only by level
            // usually get different hashes.
            return ((int)Side * 397) ^ (int)InputLevel;
        }
    }
}
