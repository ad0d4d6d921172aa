// Stand-in for CSCore codecs: WAV files only (Media Foundation decoders for MP3/AAC/WMA are Windows-only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CSCore.Codecs.WAV;

namespace CSCore.Codecs
{
    public delegate IWaveSource GetCodecAction(Stream stream);

    public class CodecFactoryEntry
    {
        public CodecFactoryEntry(GetCodecAction action, params string[] formats)
        {
            Action = action;
            FileExtensions = formats.ToList();
        }

        public GetCodecAction Action { get; }

        public List<string> FileExtensions { get; }
    }

    public class CodecFactory
    {
        private static readonly CodecFactory instance = new CodecFactory();

        // The table of known codecs by key; SoundStudio reads it by this field name.
        private readonly Dictionary<object, CodecFactoryEntry> _codecs = new Dictionary<object, CodecFactoryEntry>();

        private CodecFactory()
        {
            _codecs["wave"] = new CodecFactoryEntry(s => new WaveFileReader(s), "wav", "wave");
        }

        public static CodecFactory Instance => instance;

        public IWaveSource GetCodec(string filename)
        {
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException("File not found.", filename);
            }

            var extension = Path.GetExtension(filename).TrimStart('.').ToLowerInvariant();
            var entry = _codecs.Values.FirstOrDefault(e => e.FileExtensions.Contains(extension));
            if (entry == null)
            {
                // CSCore hands a file it has no codec for to a Media Foundation decoder; this stub
                // throws instead.
                throw new NotSupportedException("No codec for the file extension '" + extension + "'.");
            }

            return entry.Action(File.OpenRead(filename));
        }

        public string[] GetSupportedFileExtensions()
        {
            return _codecs.Values.SelectMany(e => e.FileExtensions).Distinct().ToArray();
        }
    }
}

namespace CSCore.Codecs.WAV
{
    /// <summary>Reads a RIFF WAVE stream (PCM 8/16/24/32 bit or 32 bit float).</summary>
    public class WaveFileReader : IWaveSource
    {
        private readonly Stream stream;
        private readonly long dataStart;
        private readonly long dataLength;

        public WaveFileReader(string filename)
            : this(File.OpenRead(filename))
        {
        }

        public WaveFileReader(Stream stream)
        {
            this.stream = stream;
            var reader = new BinaryReader(stream, Encoding.ASCII, true);
            if (new string(reader.ReadChars(4)) != "RIFF")
            {
                throw new FormatException("Not a RIFF stream.");
            }

            reader.ReadInt32();
            if (new string(reader.ReadChars(4)) != "WAVE")
            {
                throw new FormatException("Not a WAVE stream.");
            }

            WaveFormat format = null;
            while (true)
            {
                var id = new string(reader.ReadChars(4));
                var size = reader.ReadInt32();
                if (id == "fmt ")
                {
                    var tag = reader.ReadInt16();
                    var channels = reader.ReadInt16();
                    var sampleRate = reader.ReadInt32();
                    reader.ReadInt32();
                    reader.ReadInt16();
                    var bits = reader.ReadInt16();
                    stream.Seek(size - 16, SeekOrigin.Current);
                    var encoding = tag == 3 || (tag == unchecked((short)0xFFFE) && bits == 32) ? AudioEncoding.IeeeFloat : AudioEncoding.Pcm;
                    format = new WaveFormat(sampleRate, bits, channels, encoding);
                }
                else if (id == "data")
                {
                    if (format == null)
                    {
                        throw new FormatException("WAVE stream without format chunk.");
                    }

                    dataStart = stream.Position;
                    dataLength = Math.Min(size, stream.Length - dataStart);
                    break;
                }
                else
                {
                    stream.Seek(size + (size & 1), SeekOrigin.Current);
                }
            }

            WaveFormat = format;
        }

        public WaveFormat WaveFormat { get; }

        public bool CanSeek => stream.CanSeek;

        public long Position
        {
            get { return stream.Position - dataStart; }
            set { stream.Position = dataStart + Math.Max(0, Math.Min(value, dataLength)); }
        }

        public long Length => dataLength;

        public int Read(byte[] buffer, int offset, int count)
        {
            var left = dataLength - Position;
            count = (int)Math.Min(count, left);
            count -= count % WaveFormat.BlockAlign;
            return count <= 0 ? 0 : stream.Read(buffer, offset, count);
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }

    /// <summary>Writes a RIFF WAVE file; sizes are filled in when it is disposed.</summary>
    public class WaveWriter : IDisposable
    {
        private readonly Stream stream;
        private readonly BinaryWriter writer;
        private readonly WaveFormat format;
        private long dataLength;

        public WaveWriter(string filename, WaveFormat format)
            : this(File.Create(filename), format)
        {
        }

        public WaveWriter(Stream stream, WaveFormat format)
        {
            this.stream = stream;
            this.format = format;
            writer = new BinaryWriter(stream, Encoding.ASCII, true);
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(0);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)format.WaveFormatTag);
            writer.Write((short)format.Channels);
            writer.Write(format.SampleRate);
            writer.Write(format.BytesPerSecond);
            writer.Write((short)format.BlockAlign);
            writer.Write((short)format.BitsPerSample);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(0);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            writer.Write(buffer, offset, count);
            dataLength += count;
        }

        /// <summary>
        /// Only 32-bit float or 16-bit samples are written: any PCM format gets 16-bit values,
        /// scaled by 32768 and clamped (1.0 gives 32767), whereas CSCore converts to the format's
        /// own bit depth.
        /// </summary>
        public void WriteSamples(float[] samples, int offset, int count)
        {
            for (var i = offset; i < offset + count; i++)
            {
                if (format.WaveFormatTag == AudioEncoding.IeeeFloat)
                {
                    writer.Write(samples[i]);
                    dataLength += 4;
                }
                else
                {
                    writer.Write((short)Math.Max(short.MinValue, Math.Min(short.MaxValue, samples[i] * 32768f)));
                    dataLength += 2;
                }
            }
        }

        public void Dispose()
        {
            writer.Flush();
            stream.Position = 4;
            writer.Write((int)(36 + dataLength));
            stream.Position = 40;
            writer.Write((int)dataLength);
            writer.Dispose();
            stream.Dispose();
        }
    }
}

namespace CSCore.MediaFoundation
{
    public class MediaFoundationException : Exception
    {
        public MediaFoundationException(string message)
            : base(message)
        {
        }
    }
}
