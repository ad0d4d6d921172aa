/*
 * Reads a given number of bits, returning them as a long or as bytes.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization
{
    internal interface IBitReader
    {
        long ReadBitsAsLong(int bitSize);
        IEnumerable<byte> ReadBitsAsBytes(int bitSize);
    }
}
