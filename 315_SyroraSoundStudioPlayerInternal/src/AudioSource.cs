/*
 * Streams one mono, 32-bit float, 44100 Hz sound buffer as a CSCore IWaveSource. Each read borrows
 * the buffer through the accessor, copies samples out and advances Position. It raises
 * ProgressChanged on every read, and StreamRead when the end is reached.
 */
using System;
using CSCore;
using Syrora.SoundStudio.Data.PlayerInterfaces;

namespace Syrora.SoundStudio.Player.Internal
{
    sealed class AudioSource : IWaveSource
    {
        public const int SampleRate = 44100;
        private readonly ISoundBufferAccessor source;

        public AudioSource(ISoundBufferAccessor source)
        {
            this.WaveFormat = new WaveFormat(SampleRate, 32, 1, AudioEncoding.IeeeFloat);
            this.source = source;
        }

        public event EventHandler ProgressChanged;
        public event EventHandler StreamRead;

        public bool CanSeek => true;

        /// <summary>
        /// Length and Position count samples, not bytes; Read converts at four bytes per sample.
        /// </summary>
        public long Length
        {
            get
            {
                using (var value = source.EnsureValid())
                {
                    return value.Value.BufferLength;
                }
            }
        }

        /// <summary>
        /// E.g. 88200 samples give 2.0 seconds.
        /// </summary>
        public double LengthSeconds => Length / (double) SampleRate;

        public double ProgressSeconds => Position / (double) SampleRate;

        public bool Loop { get; set; }
        public long Position { get; set; }
        public WaveFormat WaveFormat { get; }

        public void Dispose()
        {
            ProgressChanged = null;
        }

        /// <summary>
        /// Example: count 4096 bytes requests 1024 samples. With length 1500, position 1000 and no
        /// looping, the request is cut to 500. If all 500 are read, StreamRead fires, Position
        /// becomes 1500 and 2000 bytes are returned; with Loop set, Position wraps to 0.
        /// </summary>
        public int Read(byte[] outputBuffer, int offset, int count)
        {
            int samplesRequested = count / 4;
            int readLength = 0;

            long position;
            long length;
            var tempFullBuffer = new float[samplesRequested];

            using (var value = source.EnsureValid())
            {
                position = Position;
                length = Length;

                // An empty buffer returns early, before the modulo below could divide by zero.
                if (length == 0)
                {
                    return 0;
                }

                if (!Loop && position != length && position + samplesRequested > length)
                {
                    samplesRequested = (int)(length - position);
                }

                readLength = value.Value.Read((int)position, 0, samplesRequested, tempFullBuffer, Loop);
            }
            Buffer.BlockCopy(tempFullBuffer, 0, outputBuffer, offset, readLength * sizeof(float));
            // Raised before Position advances, so handlers reading ProgressSeconds see the
            // position from before this read.
            OnProgressChanged();

            if (position + readLength >= length)
            {
                OnStreamRead();
            }

            Position = position + readLength;
            if (Loop || Position > length)
            {
                Position = Position % length;
            }

            return readLength * sizeof(float);
        }

        private void OnProgressChanged()
        {
            ProgressChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnStreamRead()
        {
            StreamRead?.Invoke(this, EventArgs.Empty);
        }
    }
}
