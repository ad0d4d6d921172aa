/*
 * Wraps an XAudio2 submix voice that runs a single reverb effect and feeds its output into another
 * voice, taking the reverb settings from a fixed table of presets keyed by Reverberation. Create
 * builds the effect and a one-channel submix voice, chains them, routes the submix to the given
 * output voice and applies an initial preset; SetReverberation later changes the effect parameters
 * and the volume together. The table is static and filled once, so every instance shares it.
 */
namespace Syrora.SoundStudio.Player.Internal
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using CSCore.DMO.Effects;
  using CSCore.XAudio2;

  using Syrora.SoundStudio.Model;

  internal sealed class ReverberationSubmixVoice : IDisposable
  {
    /// <summary>
    /// Shared by all instances; SetReverberation reads it and ignores any Reverberation value
    /// without an entry here.
    /// </summary>
    private static readonly Dictionary<Reverberation, ReverberationData> ReverbParameters;

    /// <summary>
    /// Channel count of the output voice; SetReverberation divides each preset gain by its square
    /// root.
    /// </summary>
    private readonly int outputChannels;

    /// <summary>
    /// Not readonly because Dispose sets it to null after releasing it, so a second Dispose skips
    /// it.
    /// </summary>
    private XAudio2SubmixVoice submixVoice;

    private ReverbEffect reverbEffect;

    /// <summary>
    /// Runs once before any instance exists, so Create can always find at least one preset.
    /// </summary>
    static ReverberationSubmixVoice()
    {
      ReverbParameters = new Dictionary<Reverberation, ReverberationData>();
      // The first three presets differ only in delays, reflections gain, reverb gain and decay
      // time: from Empty to VeryShort to Short the decay time goes 0.3, 0.6, 0.9, the reflections
      // gain falls -4, -10, -16 and the reverb gain falls 5, 3, 1.
      ReverbParameters[Reverberation.Empty] = new ReverberationData(
        gain: 1,
        parameters: new ReverbParameters
        {
          WetDryMix = 100,
          ReflectionsDelay = 5,
          ReverbDelay = 10,
          RearDelay = 5,
          PositionLeft = 6,
          PositionRight = 6,
          PositionMatrixLeft = 27,
          PositionMatrixRight = 27,
          EarlyDiffusion = 15,
          LateDiffusion = 15,
          LowEQGain = 8,
          LowEQCutoff = 4,
          HighEQGain = 8,
          HighEQCutoff = 6,
          RoomFilterFreq = 5000,
          RoomFilterMain = -10,
          RoomFilterHF = -6,
          ReflectionsGain = -4,
          ReverbGain = 5,
          DecayTime = 0.3f,
          Density = 100,
          RoomSize = 100
        });
      ReverbParameters[Reverberation.VeryShort] = new ReverberationData(
        gain: 1,
        parameters: new ReverbParameters
        {
          WetDryMix = 100,
          ReflectionsDelay = 10,
          ReverbDelay = 20,
          RearDelay = 5,
          PositionLeft = 6,
          PositionRight = 6,
          PositionMatrixLeft = 27,
          PositionMatrixRight = 27,
          EarlyDiffusion = 15,
          LateDiffusion = 15,
          LowEQGain = 8,
          LowEQCutoff = 4,
          HighEQGain = 8,
          HighEQCutoff = 6,
          RoomFilterFreq = 5000,
          RoomFilterMain = -10,
          RoomFilterHF = -6,
          ReflectionsGain = -10,
          ReverbGain = 3,
          DecayTime = 0.6f,
          Density = 100,
          RoomSize = 100
        });
      ReverbParameters[Reverberation.Short] = new ReverberationData(
        gain: 1,
        parameters: new ReverbParameters
        {
          WetDryMix = 100,
          ReflectionsDelay = 20,
          ReverbDelay = 40,
          RearDelay = 5,
          PositionLeft = 6,
          PositionRight = 6,
          PositionMatrixLeft = 27,
          PositionMatrixRight = 27,
          EarlyDiffusion = 15,
          LateDiffusion = 15,
          LowEQGain = 8,
          LowEQCutoff = 4,
          HighEQGain = 8,
          HighEQCutoff = 6,
          RoomFilterFreq = 5000,
          RoomFilterMain = -10,
          RoomFilterHF = -6,
          ReflectionsGain = -16,
          ReverbGain = 1,
          DecayTime = 0.9f,
          Density = 100,
          RoomSize = 100
        });
      // Generic departs from the values shared above with HighEQGain 7 and RoomFilterHF -1, and
      // pairs a positive reflections gain with a decay time of 1.5.
      ReverbParameters[Reverberation.Generic] = new ReverberationData(
        gain: 1,
        parameters: new ReverbParameters
        {
          WetDryMix = 100,
          ReflectionsDelay = 7,
          ReverbDelay = 11,
          RearDelay = 5,
          PositionLeft = 6,
          PositionRight = 6,
          PositionMatrixLeft = 27,
          PositionMatrixRight = 27,
          EarlyDiffusion = 15,
          LateDiffusion = 15,
          LowEQGain = 8,
          LowEQCutoff = 4,
          HighEQGain = 7,
          HighEQCutoff = 6,
          RoomFilterFreq = 5000,
          RoomFilterMain = -10,
          RoomFilterHF = -1,
          ReflectionsGain = 2,
          ReverbGain = 6,
          DecayTime = 1.5f,
          Density = 100,
          RoomSize = 100
        });
      // The larger presets raise the decay time step by step, 1.9, 2.3 and 2.5 for OkCathedral,
      // GreatCathedral and Veryhuge, while lowering Density, 95, 90 and 60.
      ReverbParameters[Reverberation.OkCathedral] = new ReverberationData(
        gain: 1,
        parameters: new ReverbParameters
        {
          WetDryMix = 100,
          ReflectionsDelay = 12,
          ReverbDelay = 17,
          RearDelay = 5,
          PositionLeft = 6,
          PositionRight = 6,
          PositionMatrixLeft = 27,
          PositionMatrixRight = 27,
          EarlyDiffusion = 15,
          LateDiffusion = 15,
          LowEQGain = 8,
          LowEQCutoff = 4,
          HighEQGain = 8,
          HighEQCutoff = 6,
          RoomFilterFreq = 5000,
          RoomFilterMain = -10,
          RoomFilterHF = -3,
          ReflectionsGain = 4,
          ReverbGain = 6,
          DecayTime = 1.9f,
          Density = 95,
          RoomSize = 100
        });
      // Compared with OkCathedral it uses longer delays, 20 and 30, a higher reflections gain and
      // a lower RoomFilterHF of -5.
      ReverbParameters[Reverberation.GreatCathedral] = new ReverberationData(
        gain: 1,
        parameters: new ReverbParameters
        {
          WetDryMix = 100,
          ReflectionsDelay = 20,
          ReverbDelay = 30,
          RearDelay = 5,
          PositionLeft = 6,
          PositionRight = 6,
          PositionMatrixLeft = 27,
          PositionMatrixRight = 27,
          EarlyDiffusion = 15,
          LateDiffusion = 15,
          LowEQGain = 8,
          LowEQCutoff = 4,
          HighEQGain = 8,
          HighEQCutoff = 6,
          RoomFilterFreq = 5000,
          RoomFilterMain = -10,
          RoomFilterHF = -5,
          ReflectionsGain = 6,
          ReverbGain = 6,
          DecayTime = 2.3f,
          Density = 90,
          RoomSize = 100
        });
      // Holds the longest delays in the table, 30 and 60, and the lowest Density.
      ReverbParameters[Reverberation.Veryhuge] = new ReverberationData(
        gain: 1,
        parameters: new ReverbParameters
        {
          WetDryMix = 100,
          ReflectionsDelay = 30,
          ReverbDelay = 60,
          RearDelay = 5,
          PositionLeft = 6,
          PositionRight = 6,
          PositionMatrixLeft = 27,
          PositionMatrixRight = 27,
          EarlyDiffusion = 15,
          LateDiffusion = 15,
          LowEQGain = 8,
          LowEQCutoff = 4,
          HighEQGain = 8,
          HighEQCutoff = 6,
          RoomFilterFreq = 5000,
          RoomFilterMain = -10,
          RoomFilterHF = -6,
          ReflectionsGain = 8,
          ReverbGain = 4,
          DecayTime = 2.5f,
          Density = 60,
          RoomSize = 100
        });
      // Dry has gain 0, so SetReverberation sets the submix volume to 0 whatever the channel
      // count; its room filter, reflections and reverb gains are also set to -100.
      ReverbParameters[Reverberation.Dry] = new ReverberationData(
        gain: 0,
        parameters: new ReverbParameters
        {
          WetDryMix = 100,
          ReflectionsDelay = 20,
          ReverbDelay = 40,
          RearDelay = 5,
          PositionLeft = 6,
          PositionRight = 6,
          PositionMatrixLeft = 27,
          PositionMatrixRight = 27,
          EarlyDiffusion = 15,
          LateDiffusion = 15,
          LowEQGain = 8,
          LowEQCutoff = 4,
          HighEQGain = 7,
          HighEQCutoff = 6,
          RoomFilterFreq = 5000,
          RoomFilterMain = -100,
          RoomFilterHF = 0,
          ReflectionsGain = -100,
          ReverbGain = -100,
          DecayTime = 1,
          Density = 100,
          RoomSize = 100
        });
    }

    /// <summary>
    /// Private, so instances come only from Create, which has already chained the effect and set
    /// the routing.
    /// </summary>
    private ReverberationSubmixVoice( XAudio2SubmixVoice submixVoice, ReverbEffect effect, int outputChannels)
    {
      this.submixVoice = submixVoice;
      this.reverbEffect = effect;
      this.outputChannels = outputChannels;
    }

    /// <summary>
    /// Returns null after Dispose.
    /// </summary>
    public XAudio2SubmixVoice SubmixVoice => this.submixVoice;

    /// <summary>
    /// The submix voice has one input channel at 44100 Hz, the UseFilter flag and processing stage
    /// 1, and the effect descriptor declares one output channel, so the reverb runs on a single
    /// channel before it is sent on.
    /// </summary>
    public static ReverberationSubmixVoice Create(XAudio2 audio2, XAudio2Voice outputVoice, int outputChannels)
    {
      var reverbEffect = audio2.CreateReverbEffect();
      var reverbVoice = audio2.CreateSubmixVoice(1, 44100, VoiceFlags.UseFilter, 1);
      reverbVoice.SetEffectChain(new EffectDescriptor { InitialState = true, IUnknownEffect = reverbEffect.BasePtr, OutputChannels = 1 });
      // Routes the submix to outputVoice; outputChannels plays no part in this send and is only
      // stored for scaling the volume.
      reverbVoice.SetOutputVoices(new VoiceSendDescriptor(VoiceSendFlags.None, outputVoice));

      var reverb = new ReverberationSubmixVoice(reverbVoice, reverbEffect, outputChannels);

      // Empty will always exist among the presets defined in the static ctor
      reverb.SetReverberation(ReverbParameters.Keys.First());

      return reverb;
    }

    /// <summary>
    /// Applies the preset to effect slot 0, the only effect in the chain, then sets the volume to
    /// the preset gain divided by the square root of outputChannels: gain 1 with 2 channels gives
    /// about 0.707, with 4 channels 0.5. A value with no entry leaves both parameters and volume
    /// unchanged.
    /// </summary>
    public void SetReverberation(Reverberation reverberation)
    {
      if (ReverbParameters.ContainsKey(reverberation))
      {
        this.submixVoice.SetEffectParameters(0, ReverbParameters[reverberation].Parameters);
        this.submixVoice.SetVolume((float)(ReverbParameters[reverberation].Gain / Math.Sqrt(this.outputChannels)));
      }
    }

    /// <summary>
    /// Releases the submix voice before the reverb effect it hosts and nulls each field, so a
    /// repeated call does nothing.
    /// </summary>
    public void Dispose()
    {
      if (this.submixVoice != null)
      {
        this.submixVoice.Dispose();
        this.submixVoice = null;
      }

      if (this.reverbEffect != null)
      {
        this.reverbEffect.Dispose();
        this.reverbEffect = null;
      }
    }

    /// <summary>
    /// Pairs a preset's effect parameters with the gain that SetReverberation turns into the submix
    /// volume.
    /// </summary>
    private struct ReverberationData
    {
      public ReverberationData(double gain, ReverbParameters parameters)
      {
        this.Gain = gain;
        this.Parameters = parameters;
      }

      public double Gain { get; }

      public ReverbParameters Parameters { get; }
    }
  }
}
