/*
 * Builds default speaker layouts for a given channel count. Every speaker is placed 2.0 m away at
 * 0 dB, so layouts differ only in angles and channel numbers. Each call returns a fresh
 * configuration, and counts without a layout throw.
 */
using System;
using Syrora.SoundStudio.Data.Observables.Audio;

namespace Syrora.SoundStudio.Player {
    /// <summary>
    /// Holds only the static factory; no state is shared between calls.
    /// </summary>
    public static class DefaultAudioSetups {
        /// <summary>
        ///     Create a <see cref="ObservableAudioDeviceConfiguration" /> a configuration of a certain number of speakers
        /// </summary>
        public static ObservableAudioDeviceConfiguration DefaultSetupFor(int channels) {
            // A new configuration is built on each call, so callers can edit its speakers without
            // affecting other setups.
            var result = new ObservableAudioDeviceConfiguration();
            // Accepted counts are 1, 2, 4, 5, 6, 7 and 8; anything else, including 0 and 3,
            // reaches the default branch.
            switch (channels) {
            // One speaker on channel 0 at 0 degrees.
            case 1:
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 0,
                    AngleDegrees = 0,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                break;
            // A symmetric pair at -45 and 45 degrees on channels 0 and 1.
            case 2:
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 0,
                    AngleDegrees = -45,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 1,
                    AngleDegrees = 45,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                break;
            // The two-channel pair plus a second pair at -135 and 135 degrees on channels 2 and 3.
            case 4:
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 0,
                    AngleDegrees = -45,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 1,
                    AngleDegrees = 45,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                // The second pair mirrors the first, set 90 degrees further out on each side.
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 2,
                    AngleDegrees = -135,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 3,
                    AngleDegrees = 135,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                break;
            // The ±45 pair, a speaker at 0 degrees on channel 2, and a pair at -90 and 90 degrees
            // on channels 3 and 4.
            case 5:
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 0,
                    AngleDegrees = -45,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 1,
                    AngleDegrees = 45,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                // Channel 2 takes the 0 degree angle between the ±45 pair.
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 2,
                    AngleDegrees = 0,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 3,
                    AngleDegrees = -90,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 4,
                    AngleDegrees = 90,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                break;
            // Uses the same five angles as the 5-channel layout, but the ±90 pair sits on channels
            // 4 and 5; no speaker uses channel 3, so this setup holds five speakers for six
            // channels.
            case 6:
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 0,
                    AngleDegrees = -45,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 1,
                    AngleDegrees = 45,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 2,
                    AngleDegrees = 0,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                // Numbering moves from channel 2 straight to channel 4 here.
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 4,
                    AngleDegrees = -90,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 5,
                    AngleDegrees = 90,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                break;
            // Seven speakers on channels 0 to 6: the ±45 pair, 0 degrees, the ±135 pair and the
            // ±90 pair.
            case 7:
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 0,
                    AngleDegrees = -45,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 1,
                    AngleDegrees = 45,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 2,
                    AngleDegrees = 0,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 3,
                    AngleDegrees = -135,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 4,
                    AngleDegrees = 135,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 5,
                    AngleDegrees = -90,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 6,
                    AngleDegrees = 90,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                break;
            // Uses the same seven angles as the 7-channel layout, with the ±135 and ±90 pairs on
            // channels 4 to 7; channel 3 again has no speaker.
            case 8:
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 0,
                    AngleDegrees = -45,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 1,
                    AngleDegrees = 45,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 2,
                    AngleDegrees = 0,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                // Numbering jumps from 2 to 4, as in the 6-channel case.
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 4,
                    AngleDegrees = -135,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 5,
                    AngleDegrees = 135,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 6,
                    AngleDegrees = -90,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                result.Speakers.Add(new ObservableSpeaker {
                    ChannelNumber = 7,
                    AngleDegrees = 90,
                    DistanceMeters = 2.0,
                    VolumeDb = 0
                });
                break;
            default:
                // Counts without a layout, such as 3 or 9, throw IndexOutOfRangeException with the
                // count in the message.
                throw new IndexOutOfRangeException($"Don't know how to handle {channels} channels");
            }
            return result;
        }
    }
}
