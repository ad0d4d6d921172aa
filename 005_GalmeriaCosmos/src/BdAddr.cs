/*
 * Represents a Bluetooth device address as six bytes plus a public or random type, with value
 * equality over both parts.
 */
using System;
using System.Linq;

namespace Galmeria.Cosmos
{
    public enum BdAddrType
    {
        Public  = 0x00,
        Random  = 0x01,
        // Names the callers use.
        PUBLIC = Public, RANDOM = Random,
    }

    public class BdAddr
    {
        public readonly BdAddrType type;
        public readonly byte[] bdAddr;

        /// <summary>
        /// Any array that is not exactly 6 bytes is rejected. The array is stored as given, not
        /// copied, so a later change to it changes this address and its hash code.
        /// </summary>
        public BdAddr( BdAddrType type, byte[] bdAddr )
        {
            if (bdAddr.Length != 6)
            {
                throw new ArgumentException("BD address must be 6 bytes");
            }

            this.type   = type;
            this.bdAddr = bdAddr;
        }

        public override bool Equals( Object obj )
        {
            if (obj is BdAddr)
            {
                BdAddr b = (BdAddr)obj;
                return (type == b.type) && bdAddr.SequenceEqual(b.bdAddr);
            }
            return false;
        }

        /// <summary>
        /// Null-safe on either side: two nulls are equal, and a non-null left side defers to
        /// Equals, which returns false for null.
        /// </summary>
        public static bool operator == (BdAddr a, BdAddr b)
        {
            if (a is object)
                return a.Equals(b);
            return b is null;
        }

        public static bool operator != (BdAddr a, BdAddr b)
        {
            if (a is object)
                return a.Equals(b) == false;
            return b is object;
        }

        /// <summary>
        /// Hashes bytes 2 to 5 only and ignores type, so addresses that differ only there share a
        /// hash but still compare unequal.
        /// </summary>
        public override int GetHashCode()
        {
            return BitConverter.ToInt32(bdAddr, 2);
        }

        /// <summary>
        /// Hex pairs joined by hyphens in array order, e.g. 01-02-03-04-05-06.
        /// </summary>
        public override string ToString()
        {
            return BitConverter.ToString(bdAddr);
        }
    }
}
