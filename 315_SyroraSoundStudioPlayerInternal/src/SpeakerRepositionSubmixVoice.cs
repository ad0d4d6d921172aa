/*
 * Wraps an XAudio2 submix voice that feeds the mastering voice and, when a speaker calibration is
 * set, remaps channels with a matrix computed from that calibration. Create is the only way to
 * build one. Dispose releases the voice once and leaves SubmixVoice null.
 */
namespace Syrora.SoundStudio.Player.Internal
{
    using CSCore.XAudio2;
    using Syrora.SoundStudio.Data.Observables.Audio;
    using Syrora.SoundStudio.Logging;
    using Syrora.SoundStudio.Model;
    using System;

    public sealed class SpeakerRepositionSubmixVoice : IDisposable
    {
        private XAudio2SubmixVoice submixVoice;
        private static readonly Logger<SpeakerRepositionSubmixVoice> Log = new NLogLogger<SpeakerRepositionSubmixVoice>();

        private SpeakerRepositionSubmixVoice(XAudio2SubmixVoice submixVoice)
        {
            this.submixVoice = submixVoice;
        }

        public void Dispose()
        {
            if (this.submixVoice != null)
            {
                this.submixVoice.Dispose();
                this.submixVoice = null;
            }
        }

        public static SpeakerRepositionSubmixVoice Create(XAudio2 audio2, int outputChannels, XAudio2MasteringVoice masteringVoice, ObservableAudioDeviceConfiguration calibration)
        {
            // A missing configuration is treated as no calibration, so the voice is still created,
            // just without a custom matrix.
            if (calibration == null)
            {
                Log.Debug("IUnifiedDataRepository.AudioData is null.");
                calibration = new ObservableAudioDeviceConfiguration {
                    CalibrationKind = SpeakerCalibrationKind.None
                };
            }
            // The submix takes outputChannels inputs at rate 0xac44, with per-voice filtering
            // enabled.
            XAudio2SubmixVoice submixVoice = audio2.CreateSubmixVoice(outputChannels, 0xac44, VoiceFlags.UseFilter);
            if (calibration.CalibrationKind != SpeakerCalibrationKind.None)
            {
                // The matrix is square, outputChannels by outputChannels, and is set only for the
                // route to the given mastering voice.
                float[] inputChannelsMatrix = XAudio2SpeakersConfiguration.CalculateSpeakerRepositionMatrix(calibration, outputChannels);
                submixVoice.SetOutputMatrix(masteringVoice, outputChannels, outputChannels, inputChannelsMatrix);
            }
            return new SpeakerRepositionSubmixVoice(submixVoice);
        }

        public XAudio2SubmixVoice SubmixVoice =>
            this.submixVoice;
    }
}
