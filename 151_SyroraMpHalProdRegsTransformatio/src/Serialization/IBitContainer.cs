/*
 * An ordered sequence of bits that can be written to, read by count and enumerated.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization
{
    internal interface IBitContainer : IEnumerable<bool>
    {
        void Write(IEnumerable<bool> bits, int count);
        IEnumerable<bool> Read(int count);
        int Count { get; }
    }
}
