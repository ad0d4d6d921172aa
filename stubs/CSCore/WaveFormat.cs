// Stand-in for CSCore: wave format and audio source interfaces.
using System;

namespace CSCore
{
    /// <summary>
    /// Only PCM and IEEE float are defined in this stub; CSCore's AudioEncoding lists many more
    /// formats.
    /// </summary>
    public enum AudioEncoding
    {
        Pcm = 1,
        IeeeFloat = 3,
    }

    public class WaveFormat
    {
        public WaveFormat()
            : this(44100, 16, 2)
        {
        }

        public WaveFormat(int sampleRate, int bits, int channels, AudioEncoding encoding = AudioEncoding.Pcm)
        {
            SampleRate = sampleRate;
            BitsPerSample = bits;
            Channels = channels;
            WaveFormatTag = encoding;
        }

        public int SampleRate { get; }

        public int BitsPerSample { get; }

        public int Channels { get; }

        public AudioEncoding WaveFormatTag { get; }

        public int BytesPerSample => BitsPerSample / 8;

        public int BlockAlign => Channels * BytesPerSample;

        public int BytesPerSecond => SampleRate * BlockAlign;

        public override string ToString()
        {
            return $"{WaveFormatTag} {SampleRate} Hz, {BitsPerSample} bit, {Channels} channel(s)";
        }
    }

    public interface IAudioSource : IDisposable
    {
        WaveFormat WaveFormat { get; }

        bool CanSeek { get; }

        long Position { get; set; }

        long Length { get; }
    }

    public interface IReadableAudioSource<in T> : IAudioSource
    {
        int Read(T[] buffer, int offset, int count);
    }

    /// <summary>A source of raw bytes; Position and Length count bytes.</summary>
    public interface IWaveSource : IReadableAudioSource<byte>
    {
    }

    /// <summary>A source of float samples; Position and Length count samples.</summary>
    public interface ISampleSource : IReadableAudioSource<float>
    {
    }
}
