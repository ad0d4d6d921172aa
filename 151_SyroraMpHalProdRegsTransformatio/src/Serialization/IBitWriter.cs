/*
 * Writes bits from bytes or a long, or copies a whole bit container, optionally padded to a byte
 * boundary.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.Serialization
{
    internal interface IBitWriter
    {
        void WriteBits(byte[] bytes, int bitSize);
        void WriteBits(long value, int bitSize);
        void WriteContainer(IBitContainer otherContainer, bool padToByteBoundary);
    }
}
