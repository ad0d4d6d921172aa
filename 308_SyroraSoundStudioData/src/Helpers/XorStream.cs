/*
 * Wraps another stream and XORs every byte read or written with one key byte. Because XOR with the
 * same key undoes itself, data written through the wrapper reads back unchanged. Position, length
 * and seeking pass straight to the inner stream.
 */
using System;
using System.IO;

namespace Syrora.SoundStudio.Helpers
{
    /// <summary>
    /// The package's media encoding: every byte is XOR-ed with one key byte, both ways, so reading and writing
    /// go through the same transform and seeking keeps working.
    /// </summary>
    internal sealed class XorStream : Stream
    {
        private readonly Stream inner;
        /// <summary>
        /// disposeInner decides whether disposing this wrapper also disposes the inner stream.
        /// </summary>
        private readonly bool disposeInner;
        private readonly byte key;

        public XorStream(Stream inner, bool disposeInner, byte key)
        {
            this.inner = inner ?? throw new ArgumentNullException(nameof(inner));
            this.disposeInner = disposeInner;
            this.key = key;
        }

        public override bool CanRead => inner.CanRead;

        public override bool CanSeek => inner.CanSeek;

        public override bool CanWrite => inner.CanWrite;

        public override long Length => inner.Length;

        public override long Position
        {
            get { return inner.Position; }
            set { inner.Position = value; }
        }

        public override void Flush()
        {
            inner.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Bytes are decoded in place, only across the count actually read, so a short read
            // leaves the rest of the buffer untouched.
            var read = inner.Read(buffer, offset, count);
            for (var i = offset; i < offset + read; i++)
            {
                buffer[i] ^= key;
            }

            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Encoding goes into a new array so the caller's buffer is not changed. With key 0x0F,
            // byte 0x41 is written as 0x4E and read back as 0x41.
            var encoded = new byte[count];
            for (var i = 0; i < count; i++)
            {
                encoded[i] = (byte)(buffer[offset + i] ^ key);
            }

            inner.Write(encoded, 0, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return inner.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            inner.SetLength(value);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && disposeInner)
            {
                inner.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
