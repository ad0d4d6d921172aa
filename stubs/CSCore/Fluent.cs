// Stand-in for CSCore: the conversions SoundStudio chains (to samples, to mono, resampling, back to bytes).
using System;

namespace CSCore
{
    public static class FluentExtensions
    {
        public static ISampleSource ToSampleSource(this IWaveSource source)
        {
            return new WaveToSampleSource(source);
        }

        /// <summary>
        /// Only 32-bit float output exists here; CSCore's ToWaveSource also converts to 8-, 16- and
        /// 24-bit PCM.
        /// </summary>
        public static IWaveSource ToWaveSource(this ISampleSource source, int bits = 32)
        {
            if (bits != 32)
            {
                throw new NotSupportedException("Only 32 bit float output is supported.");
            }

            return new SampleToWaveSource(source);
        }

        public static IWaveSource ToMono(this IWaveSource source)
        {
            return source.WaveFormat.Channels == 1 ? source : new MonoSampleSource(source.ToSampleSource()).ToWaveSource();
        }

        public static ISampleSource ToMono(this ISampleSource source)
        {
            return source.WaveFormat.Channels == 1 ? source : new MonoSampleSource(source);
        }

        public static IWaveSource ChangeSampleRate(this IWaveSource source, int sampleRate)
        {
            // Unlike CSCore, which resamples through a DMO resampler as data is read, this reads
            // the whole source into memory when the resampler is built.
            return source.WaveFormat.SampleRate == sampleRate ? source : new ResamplingSampleSource(source.ToSampleSource(), sampleRate).ToWaveSource();
        }

        public static ISampleSource ChangeSampleRate(this ISampleSource source, int sampleRate)
        {
            return source.WaveFormat.SampleRate == sampleRate ? source : new ResamplingSampleSource(source, sampleRate);
        }
    }

    internal sealed class WaveToSampleSource : ISampleSource
    {
        private readonly IWaveSource source;
        private readonly int bytesPerSample;
        private byte[] buffer = new byte[0];

        public WaveToSampleSource(IWaveSource source)
        {
            this.source = source;
            bytesPerSample = source.WaveFormat.BytesPerSample;
            // Float input is always read as 4-byte values and integer PCM by its byte width; no
            // other encodings are decoded, unlike CSCore's converters.
            WaveFormat = new WaveFormat(source.WaveFormat.SampleRate, 32, source.WaveFormat.Channels, AudioEncoding.IeeeFloat);
        }

        public WaveFormat WaveFormat { get; }

        public bool CanSeek => source.CanSeek;

        public long Position
        {
            get { return source.Position / bytesPerSample; }
            set { source.Position = value * bytesPerSample; }
        }

        public long Length => source.Length / bytesPerSample;

        public int Read(float[] output, int offset, int count)
        {
            var needed = count * bytesPerSample;
            if (buffer.Length < needed)
            {
                buffer = new byte[needed];
            }

            var read = 0;
            while (read < needed)
            {
                var n = source.Read(buffer, read, needed - read);
                if (n <= 0)
                {
                    break;
                }

                read += n;
            }

            var samples = read / bytesPerSample;
            var format = source.WaveFormat;
            for (var i = 0; i < samples; i++)
            {
                var p = i * bytesPerSample;
                float value;
                if (format.WaveFormatTag == AudioEncoding.IeeeFloat)
                {
                    value = BitConverter.ToSingle(buffer, p);
                }
                else
                {
                    switch (bytesPerSample)
                    {
                        case 1:
                            value = (buffer[p] - 128) / 128f;
                            break;
                        case 2:
                            value = BitConverter.ToInt16(buffer, p) / 32768f;
                            break;
                        case 3:
                            value = ((buffer[p] << 8 | buffer[p + 1] << 16 | buffer[p + 2] << 24) >> 8) / 8388608f;
                            break;
                        default:
                            value = BitConverter.ToInt32(buffer, p) / 2147483648f;
                            break;
                    }
                }

                output[offset + i] = value;
            }

            return samples;
        }

        public void Dispose()
        {
            source.Dispose();
        }
    }

    internal sealed class SampleToWaveSource : IWaveSource
    {
        private readonly ISampleSource source;
        private float[] buffer = new float[0];

        public SampleToWaveSource(ISampleSource source)
        {
            this.source = source;
            WaveFormat = new WaveFormat(source.WaveFormat.SampleRate, 32, source.WaveFormat.Channels, AudioEncoding.IeeeFloat);
        }

        public WaveFormat WaveFormat { get; }

        public bool CanSeek => source.CanSeek;

        public long Position
        {
            get { return source.Position * 4; }
            set { source.Position = value / 4; }
        }

        public long Length => source.Length * 4;

        public int Read(byte[] output, int offset, int count)
        {
            var samples = count / 4;
            if (buffer.Length < samples)
            {
                buffer = new float[samples];
            }

            var read = source.Read(buffer, 0, samples);
            Buffer.BlockCopy(buffer, 0, output, offset, read * 4);
            return read * 4;
        }

        public void Dispose()
        {
            source.Dispose();
        }
    }

    internal sealed class MonoSampleSource : ISampleSource
    {
        private readonly ISampleSource source;
        private readonly int channels;
        private float[] buffer = new float[0];

        public MonoSampleSource(ISampleSource source)
        {
            this.source = source;
            channels = source.WaveFormat.Channels;
            WaveFormat = new WaveFormat(source.WaveFormat.SampleRate, 32, 1, AudioEncoding.IeeeFloat);
        }

        public WaveFormat WaveFormat { get; }

        public bool CanSeek => source.CanSeek;

        public long Position
        {
            get { return source.Position / channels; }
            set { source.Position = value * channels; }
        }

        public long Length => source.Length / channels;

        public int Read(float[] output, int offset, int count)
        {
            var needed = count * channels;
            if (buffer.Length < needed)
            {
                buffer = new float[needed];
            }

            var read = source.Read(buffer, 0, needed) / channels;
            for (var i = 0; i < read; i++)
            {
                var sum = 0f;
                for (var c = 0; c < channels; c++)
                {
                    sum += buffer[(i * channels) + c];
                }

                output[offset + i] = sum / channels;
            }

            return read;
        }

        public void Dispose()
        {
            source.Dispose();
        }
    }

    /// <summary>Linear interpolation resampler, frame by frame.</summary>
    internal sealed class ResamplingSampleSource : ISampleSource
    {
        private readonly ISampleSource source;
        private readonly int channels;
        private readonly double step;
        private float[] frames = new float[0];
        private int frameCount;
        private long length;
        private double sourcePosition;
        private long position;

        /// <summary>
        /// The constructor drains the whole source through Load. For 1 s of 48000 Hz stereo
        /// resampled to 44100, frameCount 48000 gives length 44100 frames, and Length reports 88200
        /// samples.
        /// </summary>
        public ResamplingSampleSource(ISampleSource source, int sampleRate)
        {
            this.source = source;
            channels = source.WaveFormat.Channels;
            step = (double)source.WaveFormat.SampleRate / sampleRate;
            WaveFormat = new WaveFormat(sampleRate, 32, channels, AudioEncoding.IeeeFloat);
            Load();
            length = (long)frameCount * sampleRate / source.WaveFormat.SampleRate;
        }

        public WaveFormat WaveFormat { get; }

        /// <summary>
        /// Seeking always works because every frame is already in memory, even when the wrapped
        /// source cannot seek.
        /// </summary>
        public bool CanSeek => true;

        public long Position
        {
            get { return position * channels; }
            set
            {
                position = value / channels;
                sourcePosition = position * step;
            }
        }

        public long Length => length * channels;

        public int Read(float[] output, int offset, int count)
        {
            var framesWanted = count / channels;
            var written = 0;
            while (written < framesWanted)
            {
                var index = (int)sourcePosition;
                if (position >= length || index >= frameCount)
                {
                    break;
                }

                var fraction = (float)(sourcePosition - index);
                for (var c = 0; c < channels; c++)
                {
                    var a = frames[(index * channels) + c];
                    var b = index + 1 < frameCount ? frames[((index + 1) * channels) + c] : a;
                    output[offset + (written * channels) + c] = a + ((b - a) * fraction);
                }

                written++;
                position++;
                sourcePosition = position * step;
            }

            return written * channels;
        }

        public void Dispose()
        {
            source.Dispose();
        }

        private void Load()
        {
            var all = new System.Collections.Generic.List<float>();
            var chunk = new float[4096 * channels];
            int read;
            while ((read = source.Read(chunk, 0, chunk.Length)) > 0)
            {
                for (var i = 0; i < read; i++)
                {
                    all.Add(chunk[i]);
                }
            }

            frames = all.ToArray();
            frameCount = frames.Length / channels;
        }
    }
}
