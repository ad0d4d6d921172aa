/*
 * Plays one sound through an XAudio2 source voice that sends straight to the mastering voice with
 * its source set to loop, and lets callers route it to a single output channel and scale its
 * volume.
 */
namespace Syrora.SoundStudio.Player.Internal
{
  using System;
  using CSCore.Win32;
  using CSCore.XAudio2;
  using Syrora.SoundStudio.Data.Observables;
  using Syrora.SoundStudio.Registration;

  [Component(Lifecycle.Transient, Ownership.External)]
  // ReSharper disable once ClassWithVirtualMembersNeverInherited.Global
  internal sealed class DirectPlaybackSound : PlayableSoundBase
  {
    readonly XAudio2Voice masteringVoice;

    int outputChannel;

    public DirectPlaybackSound(
      ObservableSound sound,
      XAudio2 audio,
      StreamingSourceVoiceListener listener,
      int channels,
      XAudio2Voice masteringVoice)
      : base(sound, audio, listener, channels)
    {
      // Kept because each later change of output channel sets a matrix toward this same voice.
      this.masteringVoice = masteringVoice;
      this.SourceVoice.SetOutputVoices(new VoiceSendDescriptor(VoiceSendFlags.None, masteringVoice));
      this.Source.Loop = true;
      // -1 means no channel has been chosen yet, so the first assignment of any index reaches
      // SetOutputChannel.
      this.outputChannel = -1;
    }

    /// <summary>
    /// Takes the same parameters as the constructor, in the same order.
    /// </summary>
    public delegate DirectPlaybackSound Factory(
      ObservableSound sound,
      XAudio2 audio,
      StreamingSourceVoiceListener listener,
      int channels,
      XAudio2Voice masteringVoice);

    public int OutputChannel
    {
      get
      {
        return this.outputChannel;
      }

      set
      {
        // Setting the current value does nothing; any other value, including an invalid one, goes
        // to SetOutputChannel, which checks it.
        if (value != this.outputChannel)
        {
          this.SetOutputChannel(value);
        }
      }
    }

    public float VolumeScale
    {
      get
      {
        return this.SourceVoice.Volume;
      }

      set
      {
        this.SourceVoice.Volume = value;
      }
    }

    /// <summary>
    /// Builds a matrix of one source channel by Channels outputs, with 1 at the chosen index and 0
    /// elsewhere, so the sound is heard only there; index 2 with 4 channels gives 0, 0, 1, 0. An
    /// index outside 0 to Channels - 1 throws before any state changes.
    /// </summary>
    void SetOutputChannel(int index)
    {
      if (index < 0 || index >= this.Channels)
      {
        throw new ArgumentException(string.Format(
          "Channel index is {0}. It should be between 0 and {1}.",
          index,
          this.Channels - 1));
      }

      this.outputChannel = index;
      var matrix = new float[this.Channels];
      matrix[this.outputChannel] = 1;
      this.SourceVoice.SetOutputMatrix(this.masteringVoice, 1, this.Channels, matrix);
    }
  }
}
