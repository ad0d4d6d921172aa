/*
 * Builds an in-memory 16 bit PCM WAV of a sine tone, so the tests can store sounds without any
 * audio file on disk.
 */
using System;
using System.IO;
using System.Text;

namespace SoundStudio.Tests
{
    internal static class TestAudio
    {
        /// <summary>
        /// A 16 bit PCM WAV of a sine tone.
        /// </summary>
        public static MemoryStream Sine(double seconds, int sampleRate = 44100, int channels = 1, double frequency = 440)
        {
            // Frames are rounded down: 2.5 s at 44100 Hz gives 110250 frames, and each frame holds
            // one 2-byte sample per channel.
            var frames = (int)(seconds * sampleRate);
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream, Encoding.ASCII, true);
            var dataLength = frames * channels * 2;
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size counts everything after this field: the 36 header bytes from "WAVE" up
            // to the data size, plus the samples.
            writer.Write(36 + dataLength);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)channels);
            writer.Write(sampleRate);
            // The byte rate and block align follow from 2 bytes per sample: mono at 44100 Hz gives
            // 88200 bytes per second and 2 bytes per frame.
            writer.Write(sampleRate * channels * 2);
            writer.Write((short)(channels * 2));
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(dataLength);
            for (var i = 0; i < frames; i++)
            {
                // An amplitude of 16000 stays inside the range of a short, and every channel of a
                // frame gets the same sample.
                var value = (short)(Math.Sin(2 * Math.PI * frequency * i / sampleRate) * 16000);
                for (var c = 0; c < channels; c++)
                {
                    writer.Write(value);
                }
            }

            writer.Flush();
            // The writer was made with leaveOpen, so the stream stays usable; it is rewound so a
            // reader starts at the RIFF header.
            stream.Position = 0;
            return stream;
        }
    }
}
