// Stand-in for CSCore's XAudio2: the voice graph is kept (outputs, matrices, volumes, effects), and the virtual
// output device consumes the source voices at real-time pace without making sound.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CSCore.CoreAudioAPI;

namespace CSCore.XAudio2
{
    public enum XAudio2Version
    {
        Version27,
        Version28,
    }

    [Flags]
    public enum VoiceFlags
    {
        None = 0,
        NoPitch = 2,
        NoSampleRateConversition = 4,
        UseFilter = 8,
    }

    [Flags]
    public enum VoiceSendFlags
    {
        None = 0,
        UseFilter = 0x80,
    }

    public struct VoiceDetails
    {
        public int CreationFlags;
        public int ActiveFlags;
        public int InputChannels;
        public int InputSampleRate;
    }

    public struct EffectDescriptor
    {
        public IntPtr IUnknownEffect;
        public bool InitialState;
        public int OutputChannels;
    }

    public struct VoiceSendDescriptor
    {
        public VoiceSendDescriptor(VoiceSendFlags flags, XAudio2Voice outputVoice)
        {
            Flags = flags;
            OutputVoice = outputVoice;
        }

        public VoiceSendFlags Flags { get; }

        public XAudio2Voice OutputVoice { get; }
    }

    public class DeviceDetails
    {
        public string DeviceId { get; internal set; }

        public string DisplayName { get; internal set; }

        public WaveFormat OutputFormat { get; internal set; }
    }

    public abstract class XAudio2 : IDisposable
    {
        protected XAudio2(XAudio2Version version)
        {
            Version = version;
        }

        public XAudio2Version Version { get; }

        /// <summary>
        /// Always gives the 2.8 engine; CSCore picks XAudio2 2.8 or 2.7 by what the system
        /// provides.
        /// </summary>
        public static XAudio2 CreateXAudio2()
        {
            return new XAudio2_8();
        }

        /// <summary>
        /// An unknown device throws InvalidOperationException. When a count or rate is 0, the
        /// virtual device's 8 channels and 44100 Hz are used, whereas XAudio2 takes the real
        /// device's own format.
        /// </summary>
        public XAudio2MasteringVoice CreateMasteringVoice(int inputChannels = 0, int inputSampleRate = 0, string device = null)
        {
            if (device != null && device != StandInEndpoint.Path && device != StandInEndpoint.Id)
            {
                throw new InvalidOperationException("Unknown audio device '" + device + "'.");
            }

            return new XAudio2MasteringVoice(inputChannels == 0 ? StandInEndpoint.Channels : inputChannels, inputSampleRate == 0 ? 44100 : inputSampleRate);
        }

        public XAudio2SubmixVoice CreateSubmixVoice(int inputChannels, int inputSampleRate, VoiceFlags flags = VoiceFlags.None, int processingStage = 0)
        {
            // The flags and the processing stage are ignored here.
            return new XAudio2SubmixVoice(inputChannels, inputSampleRate);
        }

        public ReverbEffect CreateReverbEffect()
        {
            return new ReverbEffect();
        }

        public virtual void Dispose()
        {
        }
    }

    public class XAudio2_8 : XAudio2
    {
        public XAudio2_8()
            : base(XAudio2Version.Version28)
        {
        }
    }

    public class XAudio2_7 : XAudio2
    {
        public XAudio2_7()
            : base(XAudio2Version.Version27)
        {
        }

        public object DefaultDevice => 0;

        public int GetDeviceCount()
        {
            return 1;
        }

        public DeviceDetails GetDeviceDetails(int index)
        {
            if (index != 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            return new DeviceDetails
            {
                DeviceId = StandInEndpoint.Id,
                DisplayName = StandInEndpoint.Name,
                OutputFormat = new WaveFormat(44100, 32, StandInEndpoint.Channels, AudioEncoding.IeeeFloat),
            };
        }
    }

    public class ReverbEffect : IDisposable
    {
        public IntPtr BasePtr { get; } = new IntPtr(1);

        public void Dispose()
        {
        }
    }

    public abstract class XAudio2Voice : IDisposable
    {
        private readonly Dictionary<XAudio2Voice, float[]> outputMatrices = new Dictionary<XAudio2Voice, float[]>();
        private readonly Dictionary<int, object> effectParameters = new Dictionary<int, object>();
        private VoiceSendDescriptor[] outputVoices = new VoiceSendDescriptor[0];
        private EffectDescriptor[] effectChain = new EffectDescriptor[0];

        protected XAudio2Voice(int inputChannels, int inputSampleRate)
        {
            VoiceDetails = new VoiceDetails { InputChannels = inputChannels, InputSampleRate = inputSampleRate };
        }

        public VoiceDetails VoiceDetails { get; }

        public float Volume { get; set; } = 1f;

        public bool IsDisposed { get; private set; }

        public IReadOnlyList<VoiceSendDescriptor> OutputVoices => outputVoices;

        public void SetVolume(float volume)
        {
            Volume = volume;
        }

        public float GetVolume()
        {
            return Volume;
        }

        public void SetOutputVoices(params VoiceSendDescriptor[] voiceSendDescriptors)
        {
            outputVoices = voiceSendDescriptors ?? new VoiceSendDescriptor[0];
        }

        public void SetOutputMatrix(XAudio2Voice destinationVoice, int sourceChannels, int destinationChannels, float[] levelMatrix)
        {
            if (levelMatrix == null || levelMatrix.Length != sourceChannels * destinationChannels)
            {
                throw new ArgumentException("The matrix must have sourceChannels * destinationChannels values.", nameof(levelMatrix));
            }

            lock (outputMatrices)
            {
                outputMatrices[destinationVoice] = (float[])levelMatrix.Clone();
            }
        }

        /// <summary>
        /// A destination that was never set gives null, whereas XAudio2 reports its default mixing
        /// matrix.
        /// </summary>
        public float[] GetOutputMatrix(XAudio2Voice destinationVoice)
        {
            lock (outputMatrices)
            {
                float[] matrix;
                return outputMatrices.TryGetValue(destinationVoice, out matrix) ? (float[])matrix.Clone() : null;
            }
        }

        public void SetEffectChain(params EffectDescriptor[] effectDescriptors)
        {
            effectChain = effectDescriptors ?? new EffectDescriptor[0];
        }

        /// <summary>
        /// Parameters are only stored and never change any sound.
        /// </summary>
        public void SetEffectParameters<T>(int effectIndex, T parameters)
        {
            if (effectIndex < 0 || effectIndex >= effectChain.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(effectIndex));
            }

            effectParameters[effectIndex] = parameters;
        }

        /// <summary>
        /// Parameters that were never set give default(T), whereas XAudio2 returns the effect's
        /// current parameters.
        /// </summary>
        public T GetEffectParameters<T>(int effectIndex)
        {
            object value;
            return effectParameters.TryGetValue(effectIndex, out value) ? (T)value : default(T);
        }

        public virtual void Dispose()
        {
            IsDisposed = true;
        }
    }

    public class XAudio2MasteringVoice : XAudio2Voice
    {
        internal XAudio2MasteringVoice(int inputChannels, int inputSampleRate)
            : base(inputChannels, inputSampleRate)
        {
        }
    }

    public class XAudio2SubmixVoice : XAudio2Voice
    {
        internal XAudio2SubmixVoice(int inputChannels, int inputSampleRate)
            : base(inputChannels, inputSampleRate)
        {
        }
    }

    public class XAudio2SourceVoice : XAudio2Voice
    {
        protected XAudio2SourceVoice(int inputChannels, int inputSampleRate)
            : base(inputChannels, inputSampleRate)
        {
        }
    }

    /// <summary>
    /// A source voice fed from a wave source. While started, the virtual device takes the source's bytes at the
    /// rate of its format (through <see cref="StreamingSourceVoiceListener"/>).
    /// </summary>
    public class StreamingSourceVoice : XAudio2SourceVoice
    {
        private readonly object gate = new object();
        private readonly IWaveSource source;
        private readonly byte[] buffer;
        private double pendingBytes;

        /// <summary>
        /// The engine argument is unused. The buffer holds bufferSize milliseconds of bytes, at
        /// least 10 ms and at least one block: at 44100 Hz 16-bit stereo, 10 gives 1764 bytes.
        /// </summary>
        public StreamingSourceVoice(XAudio2 xaudio2, IWaveSource waveSource, int bufferSize)
            : base(waveSource.WaveFormat.Channels, waveSource.WaveFormat.SampleRate)
        {
            source = waveSource;
            buffer = new byte[Math.Max(waveSource.WaveFormat.BlockAlign, waveSource.WaveFormat.BytesPerSecond * Math.Max(bufferSize, 10) / 1000)];
        }

        public event EventHandler StreamFinished;

        public bool IsStarted { get; private set; }

        public void Start()
        {
            IsStarted = true;
        }

        public void Stop()
        {
            IsStarted = false;
        }

        public void FlushSourceBuffers()
        {
            lock (gate)
            {
                pendingBytes = 0;
            }
        }

        /// <summary>Lets the device consume <paramref name="elapsed"/> worth of audio from the source.</summary>
        internal void Consume(TimeSpan elapsed)
        {
            lock (gate)
            {
                if (!IsStarted || IsDisposed)
                {
                    return;
                }

                var format = source.WaveFormat;
                // The bytes owed are counted from wall-clock time and whole blocks are read and
                // discarded, so nothing is played. The remainder carries over to the next tick: 15
                // ms at 176400 bytes per second owes 2646 bytes.
                pendingBytes += elapsed.TotalSeconds * format.BytesPerSecond;
                var wanted = (int)pendingBytes;
                wanted -= wanted % format.BlockAlign;
                while (wanted > 0)
                {
                    var read = source.Read(buffer, 0, Math.Min(wanted, buffer.Length));
                    if (read <= 0)
                    {
                        pendingBytes = 0;
                        IsStarted = false;
                        // Raised on the listener's timer thread while the voice's lock is held.
                        StreamFinished?.Invoke(this, EventArgs.Empty);
                        return;
                    }

                    wanted -= read;
                    pendingBytes -= read;
                }
            }
        }
    }

    /// <summary>Drives the started streaming voices on one background thread, as the device clock.</summary>
    public class StreamingSourceVoiceListener : IDisposable
    {
        private readonly List<StreamingSourceVoice> voices = new List<StreamingSourceVoice>();
        private readonly Timer timer;
        private DateTime last = DateTime.UtcNow;

        public StreamingSourceVoiceListener()
        {
            // Voices advance only while added to a listener. The timer ticks about every 10 ms,
            // and each tick passes the real elapsed time since the last one, so late ticks catch
            // up in one larger read.
            timer = new Timer(_ => Tick(), null, 10, 10);
        }

        public void Add(StreamingSourceVoice voice)
        {
            lock (voices)
            {
                if (!voices.Contains(voice))
                {
                    voices.Add(voice);
                }
            }
        }

        public void Remove(StreamingSourceVoice voice)
        {
            lock (voices)
            {
                voices.Remove(voice);
            }
        }

        public void Dispose()
        {
            timer.Dispose();
            lock (voices)
            {
                voices.Clear();
            }
        }

        private void Tick()
        {
            var now = DateTime.UtcNow;
            var elapsed = now - last;
            last = now;
            List<StreamingSourceVoice> current;
            lock (voices)
            {
                current = voices.ToList();
            }

            foreach (var voice in current)
            {
                voice.Consume(elapsed);
            }
        }
    }
}

namespace CSCore.DMO.Effects
{
    /// <summary>The XAudio2 reverb parameters (XAUDIO2FX_REVERB_PARAMETERS).</summary>
    public struct ReverbParameters
    {
        public float WetDryMix;
        public int ReflectionsDelay;
        public byte ReverbDelay;
        public byte RearDelay;
        public byte PositionLeft;
        public byte PositionRight;
        public byte PositionMatrixLeft;
        public byte PositionMatrixRight;
        public byte EarlyDiffusion;
        public byte LateDiffusion;
        public byte LowEQGain;
        public byte LowEQCutoff;
        public byte HighEQGain;
        public byte HighEQCutoff;
        public float RoomFilterFreq;
        public float RoomFilterMain;
        public float RoomFilterHF;
        public float ReflectionsGain;
        public float ReverbGain;
        public float DecayTime;
        public float Density;
        public float RoomSize;
    }
}
