/*
 * Feeds a CachingSoundBuffer from a wave source of 4-byte float samples, converting between the
 * sample offsets the cache uses and the byte positions the source uses. Reads and disposal are
 * serialized by one lock. The source is disposed once the base class reports the cache filled;
 * after that, FillBuffer writes nothing and leaves offset and count unchanged.
 */
namespace Syrora.SoundStudio.Player.Internal
{
    using CSCore;
    using System;

    internal sealed class SourceSoundBuffer : CachingSoundBuffer, IDisposable
    {
        private readonly int desiredLength;
        private readonly object padlock = new object();
        private IWaveSource source;

        /// <summary>
        /// Length is in bytes, so dividing by 4 gives the sample count; the second base argument is
        /// true for non-seekable sources.
        /// </summary>
        public SourceSoundBuffer(IWaveSource source) : base((int) (source.Length / 4L), !source.CanSeek, true)
        {
            this.source = source;
            this.desiredLength = (int) (source.Length / 4L);
        }

        /// <summary>
        /// Double-checked under the lock so disposal cannot close the source in the middle of a
        /// FillBuffer read; repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.source != null)
            {
                lock (this.padlock)
                {
                    if (this.source != null)
                    {
                        this.source.Dispose();
                        this.source = null;
                    }
                }
            }
        }

        protected override void FillBuffer(ref int offset, ref int count, int targetOffset, float[] output)
        {
            if (this.source != null)
            {
                lock (this.padlock)
                {
                    if (this.source != null)
                    {
                        if (this.source.CanSeek)
                        {
                            // Seeks to the requested sample's byte position only when the stream
                            // is not already there.
                            if (this.source.Position != (offset * 4))
                            {
                                this.source.Position = offset * 4;
                            }
                        }
                        else
                        {
                            // A non-seekable stream is read from wherever it stands, so offset is
                            // moved to that position and count is adjusted to keep the same end.
                            // For example, offset 100 and count 50 with the stream at sample 120
                            // become offset 120 and count 30.
                            int requestEnd = offset + count;
                            offset = (int) (this.source.Position / 4L);
                            count = requestEnd - offset;
                        }
                        byte[] destination = new byte[count * 4];
                        int read = 0;
                        int n;
                        // Loops because Read may return fewer bytes than asked, and stops on a
                        // zero read at the end of the stream.
                        while (read < count * 4 && (n = this.source.Read(destination, read, (count * 4) - read)) > 0)
                        {
                            read += n;
                        }
                        // count becomes the whole samples actually read, dropping any trailing
                        // partial sample; they are copied into output starting at sample
                        // targetOffset.
                        count = read / 4;
                        Buffer.BlockCopy(destination, 0, output, targetOffset * 4, count * 4);
                    }
                }
            }
        }

        protected override int GetDesiredLength() => 
            this.desiredLength;

        protected override void OnCacheFilled()
        {
            this.Dispose();
        }
    }
}
