/*
 * Shared base for one side's audiogram view models. It holds the side, the shared source, the
 * side's AudiogramSet and the selected audiogram type, and routes the source's events and its own
 * PropertyChanged to overridable handlers. Initialize subscribes and copies the source's current
 * selected type, and Uninitialize removes the same three subscriptions. AudiogramSet is loaded
 * only by UpdateData, which runs on each AudiogramChanged event or when a caller invokes it.
 */
using System;
using System.ComponentModel;
using Galmeria.Phoenix;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSupport
{
    public abstract class AudiogramSideBase : NotifyPropertyChanged
    {
        protected StrictSide Side { get; }

        protected AudiogramSet AudiogramSet { get; set; }

        protected AudiogramType SelectedAudiogramType { get; set; }

        protected AudiogramSourceBase AudiogramSource { get; }

        protected AudiogramSideBase(StrictSide strictSide, AudiogramSourceBase audiogramSource)
        {
            Side = strictSide;
            AudiogramSource = audiogramSource;
        }

        public virtual void Initialize()
        {
            AudiogramSource.AudiogramChanged += AudiogramSourceAudiogramChanged;
            AudiogramSource.SelectedAudiogramTypeChanged += AudiogramSourceSelectedAudiogramTypeChanged;
            // Listening to its own PropertyChanged lets subclasses react to their property changes
            // in SideDataPropertyChanged.
            PropertyChanged += SideDataPropertyChanged;

            UpdateSelectedAudiogram(AudiogramSource.SelectedAudiogramType);
        }

        public virtual void Uninitialize()
        {
            AudiogramSource.AudiogramChanged -= AudiogramSourceAudiogramChanged;
            AudiogramSource.SelectedAudiogramTypeChanged -= AudiogramSourceSelectedAudiogramTypeChanged;
            PropertyChanged -= SideDataPropertyChanged;
        }

        public virtual void UpdateData()
        {
            // Replaces the reference with the source's set for this side; subclasses refresh their
            // views after this base call.
            AudiogramSet = AudiogramSource.Audiogram[Side];
        }

        public void UpdateSelectedAudiogram(AudiogramType type)
        {
            SelectedAudiogramType = type;
        }

        /// <summary>
        /// Rounds to the nearest multiple of 5 using Math.Round's default round-half-to-even: 37
        /// gives 35, 12.5 gives 10 and 17.5 gives 20.
        /// </summary>
        public static double RoundPointValue(double value)
        {
            // -0 needs to be converted to 0 because it shows up in the Proprietary worksheet report 
            return (Math.Round(value / 5) * 5).EnsureNonNegativeZero();
        }

        protected virtual void AudiogramSourceAudiogramChanged(object sender, EventArgs e)
        {
            UpdateData();
        }

        protected virtual void AudiogramSourceSelectedAudiogramTypeChanged(object sender, EventArgs e)
        {
            UpdateSelectedAudiogram(AudiogramSource.SelectedAudiogramType);
        }

        protected virtual void SideDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
