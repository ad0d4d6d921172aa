using System;
using System.ComponentModel;
using Syrora.SoundStudio.Localization;

namespace Syrora.SoundStudio.Data.Observables
{
    /// <summary>
    /// Raises property change notifications so playback and views can follow edits.
    /// </summary>
    public interface IObservableSceneSound : INotifyPropertyChanged
    {
        /// <summary>
        /// ID of the sound for this scene sound.
        /// </summary>
        Guid SoundId { get; }

        /// <summary>
        /// Resolved title of the sound for this scene sound.
        /// </summary>
        ILocalized<string> SoundTitle { get; }

        /// <summary>
        /// Indicates whether this sound is muted.
        /// </summary>
        bool IsMuted { get; set; }

        /// <summary>
        /// Relative level of the individual sound compared to others.
        /// </summary>
        /// <remarks>
        /// In theory can have any values, but only values between 0..100
        /// are considered normal, the rest are equal to either 0 or 100.
        /// </remarks>
        double Volume { get; set; }

        /// <summary>
        /// Actual volume calculated from individual volume,
        /// global scene level and other effects.
        /// </summary>
        /// <remarks>
        /// Logarithmic value, does not take muting into account.
        /// </remarks>
        double ActualVolume { get; }

        /// <summary>
        /// A copy of the sound that is played.
        /// </summary>
        ObservableSound Sound { get; }
    }
}
