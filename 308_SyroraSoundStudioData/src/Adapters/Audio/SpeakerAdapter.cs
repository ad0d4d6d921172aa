/*
 * Copies speaker settings between model and observable objects, one at a time or as whole lists.
 * The settings are channel and display numbers, distance, angle, volume and the disabled flag.
 * Both list methods clear the destination and refill it in source order, so any items already in
 * the destination are discarded.
 */
using System.Collections.Generic;
using Syrora.SoundStudio.Data.Observables.Audio;
using Syrora.SoundStudio.Model.Audio;

namespace Syrora.SoundStudio.Data.Adapters.Audio
{
    internal class SpeakerAdapter
    {
        public ObservableSpeaker ModelToObservable(SpeakerModel speaker)
        {
            if (speaker == null)
            {
                return null;
            }

            return new ObservableSpeaker
            {
                ChannelNumber = speaker.ChannelNumber,
                DisplayNumber = speaker.DisplayNumber,
                DistanceMeters = speaker.DistanceMeters,
                AngleDegrees = speaker.AngleDegrees,
                VolumeDb = speaker.VolumeDb,
                IsDisabled = speaker.IsDisabled
            };
        }

        /// <summary>
        /// Null source entries stay as null entries in the destination, because ModelToObservable
        /// returns null instead of skipping them. For example, three models with the middle one
        /// null give three observables with a null second slot.
        /// </summary>
        public void ModelsToObservable(IList<SpeakerModel> fromSpeakers, IList<ObservableSpeaker> toSpeakers)
        {
            toSpeakers.Clear();
            foreach (SpeakerModel model in fromSpeakers)
            {
                toSpeakers.Add(ModelToObservable(model));
            }
        }

        public SpeakerModel ObservableToModel(ObservableSpeaker speaker)
        {
            if (speaker == null)
            {
                return null;
            }
            
            return new SpeakerModel
            {
                ChannelNumber = speaker.ChannelNumber,
                DisplayNumber = speaker.DisplayNumber,
                DistanceMeters = speaker.DistanceMeters,
                AngleDegrees = speaker.AngleDegrees,
                VolumeDb = speaker.VolumeDb,
                IsDisabled = speaker.IsDisabled,
            };
        }

        public void ObservablesToModel(IList<ObservableSpeaker> fromSpeakers, IList<SpeakerModel> toSpeakers)
        {
            // The same clear-then-refill rule as ModelsToObservable, in the reverse direction.
            toSpeakers.Clear();
            foreach (ObservableSpeaker model in fromSpeakers)
            {
                toSpeakers.Add(ObservableToModel(model));
            }
        }
    }
}
