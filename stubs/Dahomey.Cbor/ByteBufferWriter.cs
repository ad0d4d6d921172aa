// Stand-in for Dahomey.Cbor (not served): the growable byte buffer the code serializes into.
using System.Buffers;

namespace Dahomey.Cbor.Util
{
    public sealed class ByteBufferWriter : IBufferWriter<byte>, IDisposable
    {
        private readonly ArrayBufferWriter<byte> inner = new ArrayBufferWriter<byte>();

        public ReadOnlySpan<byte> WrittenSpan => inner.WrittenSpan;

        public void Advance(int count) => inner.Advance(count);

        public Memory<byte> GetMemory(int sizeHint = 0) => inner.GetMemory(sizeHint);

        public Span<byte> GetSpan(int sizeHint = 0) => inner.GetSpan(sizeHint);

        public void Dispose()
        {
            inner.Clear();
        }
    }
}
