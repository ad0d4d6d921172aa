using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Registration;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Pages.Settings.Calibration.Steps
{
    /// <summary>
    /// Finds the channels that carry the chosen number of speakers, when the device has more
    /// channels than speakers.
    /// </summary>
    [Component]
    public class SpeakerIdentifyStepVm : CalibrationStepVm
    {
        private readonly IdentifyingSpeakerVm.Factory speakerFactory;
        private IList<IdentifyingSpeakerVm> speakers = new List<IdentifyingSpeakerVm>();

        public SpeakerIdentifyStepVm(IdentifyingSpeakerVm.Factory speakerFactory)
        {
            this.speakerFactory = speakerFactory;
        }

        public override ILocalized<string> Title => SettingsResources.Current.CalibrationSpeakerIdentifyTitle;

        /// <summary>One per channel of the speakers in the calibration state, in the same order.</summary>
        public IList<IdentifyingSpeakerVm> Speakers
        {
            get => speakers;
            private set => this.RaiseAndSetIfChanged(ref speakers, value);
        }

        public override int Order => 2;

        public override CalibrationStep Step => CalibrationStep.SpeakerIdentify;

        /// <summary>
        /// Moving on needs exactly as many channels marked as speakers were chosen.
        /// </summary>
        public override bool CanMoveNext => CalibrationState != null && speakers.Count(s => s.IsIdentified) == CalibrationState.NumberOfSpeakers;

        public override CalibrationStep GetMoveNextStep()
        {
            return CalibrationStep.MethodSelect;
        }

        public override void OnEnter(CalibrationState calibrationState)
        {
            base.OnEnter(calibrationState);
            Speakers = calibrationState.Speakers.Select((s, i) => speakerFactory(s.ChannelNumber, i + 1)).ToList();
            foreach (var speaker in speakers)
            {
                speaker.PropertyChanged += OnSpeakerPropertyChanged;
            }

            this.RaisePropertyChanged(nameof(CanMoveNext));
        }

        public override void OnExit(bool isMoveNext)
        {
            foreach (var speaker in speakers)
            {
                speaker.PropertyChanged -= OnSpeakerPropertyChanged;
                speaker.IsPlaying = false;
            }

            if (isMoveNext)
            {
                // The marked channels become the speakers, numbered in channel order; the others
                // are kept disabled.
                var displayNumber = 1;
                for (var i = 0; i < speakers.Count; i++)
                {
                    var speaker = CalibrationState.Speakers[i];
                    speaker.IsDisabled = !speakers[i].IsIdentified;
                    speaker.DisplayNumber = speakers[i].IsIdentified ? displayNumber++ : 0;
                }
            }

            base.OnExit(isMoveNext);
        }

        public override void ResetStep()
        {
            foreach (var speaker in speakers)
            {
                speaker.IsIdentified = false;
            }
        }

        private void OnSpeakerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IdentifyingSpeakerVm.IsIdentified))
            {
                this.RaisePropertyChanged(nameof(CanMoveNext));
            }
        }
    }
}
