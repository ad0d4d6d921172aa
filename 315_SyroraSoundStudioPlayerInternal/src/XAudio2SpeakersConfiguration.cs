/*
 * Builds a square gain matrix that evens out the level of the enabled speakers. Each enabled
 * speaker gets a correction from its distance or measured volume, and its diagonal entry is the
 * largest correction divided by its own. The nearest or loudest speaker keeps gain 1 and the
 * others are raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.SoundStudio.Data.Observables.Audio;
using Syrora.SoundStudio.Model;

namespace Syrora.SoundStudio.Player.Internal
{
    static class XAudio2SpeakersConfiguration
    {
        /// <summary>
        ///     Speakers distance resolution is 10 centimeters for the moment.
        /// </summary>
        private const double MinimumSpeakerDistance = 0.1;

        public static float[] CalculateSpeakerRepositionMatrix(ObservableAudioDeviceConfiguration audioDeviceConfiguration,
            int channels)
        {
            return CalculateSpeakersRepositionMatrixCore(audioDeviceConfiguration, channels);
        }

        /// <summary>
        /// Matrix structure:
        /// MxN matrix where:
        /// M is source channel number
        /// N is destination channel number
        /// </summary>
        internal static void SetOutputMatrixValue(float[] matrix, int sourceChannels, int source, int destination, float value)
        {
            // Entries are stored one destination row after another, each row holding
            // sourceChannels values; with 2 source channels, source 1 to destination 0 lands at
            // index 1.
            matrix[sourceChannels * destination + source] = value;
        }

        private static float[] CalculateSpeakersRepositionMatrixCore(ObservableAudioDeviceConfiguration audioDeviceConfiguration,
            int channels)
        {
            if (audioDeviceConfiguration == null)
            {
                throw new ArgumentException("AudioDeviceConfiguration is null.");
            }

            // The array starts all zero, so off-diagonal entries and channels with no enabled
            // speaker stay silent.
            var outputMatrix = new float[channels*channels];

            CalculateVolumeCorrectionMatrix(
                outputMatrix,
                audioDeviceConfiguration.CalibrationKind,
                audioDeviceConfiguration.Speakers.Where(s => !s.IsDisabled),
                channels);

            return outputMatrix;
        }

        private static void CalculateVolumeCorrectionMatrix(
            float[] matrix,
            SpeakerCalibrationKind calibrationKind,
            IEnumerable<ObservableSpeaker> configuredSpeakers,
            int channels)
        {
            // Throws if two enabled speakers share a channel number; channel numbers must also be
            // below channels for the matrix write.
            var speakersVolumeCorrection = configuredSpeakers.ToDictionary(
                sp => sp.ChannelNumber,
                sp => CalculateVolumeCorrection(calibrationKind, sp));

            // Throws when no speaker is enabled, because the sequence is empty.
            var maxVolumeCorrection = speakersVolumeCorrection.Values.Max();

            foreach (var speakerNumber in configuredSpeakers.Select(speaker => speaker.ChannelNumber))
            {
                // The ratio is at least 1: speakers at 2 m and 3 m give corrections 0.5 and 0.333,
                // so their gains are 1 and 1.5.
                SetOutputMatrixValue(
                    matrix,
                    channels,
                    speakerNumber, 
                    speakerNumber,
                    maxVolumeCorrection/ speakersVolumeCorrection[speakerNumber]);
            }
        }

        private static float CalculateVolumeCorrection(SpeakerCalibrationKind calibrationKind, ObservableSpeaker speaker)
        {
            switch (calibrationKind)
            {
                case SpeakerCalibrationKind.Distance:
                    if (speaker.DistanceMeters < MinimumSpeakerDistance)
                    {
                        throw new Exception(
                            $"Speaker for channel {speaker.ChannelNumber} is placed too close");
                    }

                    return (float) (1/speaker.DistanceMeters);
                case SpeakerCalibrationKind.Volume:
                    // Converts decibels to linear amplitude, so a -6 dB speaker gives about 0.5
                    // and ends up with a gain of about 2 against a 0 dB one.
                    return (float) Math.Pow(10, speaker.VolumeDb/20d);
                default:
                    // Any other kind gives every speaker gain 1.
                    return 1.0f;
            }
        }
    }
}
