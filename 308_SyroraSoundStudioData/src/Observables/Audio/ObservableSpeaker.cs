/*
 * Holds one speaker's channel and display numbers, its distance and angle, its level and whether
 * it is disabled. Each value is set through SetPropertyWithImpactOnDirty, and its units are the
 * ones in the field names.
 */
namespace Syrora.SoundStudio.Data.Observables.Audio
{
    /// <summary>
    /// One speaker of an audio device: its channel, its place around the listener and its level.
    /// </summary>
    public sealed class ObservableSpeaker : EditableObject
    {
        /// <summary>
        /// channelNumber and displayNumber are separate values, so the number shown for a speaker
        /// need not match its channel.
        /// </summary>
        private int channelNumber;
        private int displayNumber;
        private double distanceMeters;
        private double angleDegrees;
        private double volumeDb;
        /// <summary>
        /// All fields start at their defaults: the numbers, distance, angle and level are zero, and
        /// the speaker is not disabled.
        /// </summary>
        private bool isDisabled;

        public int ChannelNumber
        {
            get { return channelNumber; }
            set { this.SetPropertyWithImpactOnDirty(ref channelNumber, value); }
        }

        public int DisplayNumber
        {
            get { return displayNumber; }
            set { this.SetPropertyWithImpactOnDirty(ref displayNumber, value); }
        }

        public double DistanceMeters
        {
            get { return distanceMeters; }
            set { this.SetPropertyWithImpactOnDirty(ref distanceMeters, value); }
        }

        public double AngleDegrees
        {
            get { return angleDegrees; }
            set { this.SetPropertyWithImpactOnDirty(ref angleDegrees, value); }
        }

        public double VolumeDb
        {
            get { return volumeDb; }
            set { this.SetPropertyWithImpactOnDirty(ref volumeDb, value); }
        }

        public bool IsDisabled
        {
            get { return isDisabled; }
            set { this.SetPropertyWithImpactOnDirty(ref isDisabled, value); }
        }
    }
}
