/*
 * On entry, builds one positioning view model for each speaker in the calibration state that is
 * not disabled, passing the device's channel count and whether the calibration kind is Distance.
 * CanMoveNext is recomputed whenever a speaker's IsCalibrated changes. On exit every speaker stops
 * playing. Only when moving on are the angle, distance and volume copied back into the state's
 * speakers, matched by index with positionedSpeakers, which were built in the same order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables.Audio;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Registration;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Pages.Settings.Calibration.Steps
{
    /// <summary>
    /// The last step: every enabled speaker is placed around the listener and, when calibrating by
    /// volume, given the level measured for it.
    /// </summary>
    [Component]
    public class CalibrationPositioningStepVm : CalibrationStepVm
    {
        private readonly PositioningSpeakerVm.Factory speakerFactory;
        /// <summary>
        /// Kept parallel to speakers, with the same count and order, so index i in one list matches
        /// index i in the other during the write-back.
        /// </summary>
        private IList<ObservableSpeaker> positionedSpeakers = new List<ObservableSpeaker>();
        private IList<PositioningSpeakerVm> speakers = new List<PositioningSpeakerVm>();

        public CalibrationPositioningStepVm(PositioningSpeakerVm.Factory speakerFactory)
        {
            this.speakerFactory = speakerFactory;
        }

        public override ILocalized<string> Title => SettingsResources.Current.CalibrationPositioningTitle;

        /// <summary>One per enabled speaker of the calibration state.</summary>
        public IList<PositioningSpeakerVm> Speakers
        {
            get => speakers;
            private set => this.RaiseAndSetIfChanged(ref speakers, value);
        }

        public override int Order => 5;

        public override CalibrationStep Step => CalibrationStep.SpeakerPositioning;

        /// <summary>
        /// The calibration can end once every speaker is calibrated.
        /// </summary>
        public override bool CanMoveNext => speakers.Count > 0 && speakers.All(s => s.IsCalibrated);

        public override void OnEnter(CalibrationState calibrationState)
        {
            base.OnEnter(calibrationState);
            // isManual is true only for Distance; any other kind gives false.
            var isManual = calibrationState.CalibrationKind == SpeakerCalibrationKind.Distance;
            var maximumChannels = calibrationState.Device.NumberOfChannels;
            // Example: six channels with two of them disabled in the identify step give four
            // positioned speakers, while maximumChannels stays 6.
            positionedSpeakers = calibrationState.Speakers.Where(s => !s.IsDisabled).ToList();
            Speakers = positionedSpeakers.Select(s => speakerFactory(s, s.ChannelNumber, s.DisplayNumber, maximumChannels, isManual)).ToList();
            foreach (var speaker in speakers)
            {
                speaker.PropertyChanged += OnSpeakerPropertyChanged;
            }

            // Raised explicitly because replacing Speakers changes CanMoveNext without any speaker
            // raising IsCalibrated.
            this.RaisePropertyChanged(nameof(CanMoveNext));
        }

        public override void OnExit(bool isMoveNext)
        {
            foreach (var speaker in speakers)
            {
                speaker.PropertyChanged -= OnSpeakerPropertyChanged;
                // Playback stops whether the step is left forward or abandoned.
                speaker.IsPlaying = false;
            }

            if (isMoveNext)
            {
                // The places and levels are written into the speakers of the calibration state.
                for (var i = 0; i < speakers.Count; i++)
                {
                    // Each speaker's Position must be a PolarHCPCoordinates2D here; any other type
                    // throws InvalidCastException.
                    var position = (PolarHCPCoordinates2D)speakers[i].Position;
                    positionedSpeakers[i].AngleDegrees = position.Angle;
                    positionedSpeakers[i].DistanceMeters = position.Distance;
                    // A null Volume keeps the level the state's speaker already held.
                    positionedSpeakers[i].VolumeDb = speakers[i].Volume ?? positionedSpeakers[i].VolumeDb;
                }
            }

            base.OnExit(isMoveNext);
        }

        public override void ResetStep()
        {
            foreach (var speaker in speakers)
            {
                // Only the calibrated marks are cleared; the speaker list stays until the next
                // OnEnter replaces it.
                speaker.IsCalibrated = false;
            }
        }

        private void OnSpeakerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PositioningSpeakerVm.IsCalibrated))
            {
                this.RaisePropertyChanged(nameof(CanMoveNext));
            }
        }
    }
}
