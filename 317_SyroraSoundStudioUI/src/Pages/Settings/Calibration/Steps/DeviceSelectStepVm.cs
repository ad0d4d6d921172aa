/*
 * Drives the device-selection step of the calibration flow. It listens to the shared audio device
 * selector, loads the stored configuration for the chosen device or creates one, and writes the
 * device and speaker count into the calibration state. Three next-action flags gate CanMoveNext,
 * and two choice buttons set them. OnEnter subscribes to the selector and OnExit unsubscribes.
 * When moving forward, OnExit builds the speaker list in the calibration state. GetMoveNextStep
 * picks the following step from the same flags and from whether the chosen speaker count equals
 * the device's channel count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using ReactiveUI;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Registration;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Syrora.SoundStudio.UI.Controls;
using Audio = Syrora.SoundStudio.Data.Observables.Audio;

namespace Syrora.SoundStudio.UI.Pages.Settings.Calibration.Steps
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [Component(Lifecycle.Singleton, ownership: Ownership.External)]
    public partial class DeviceSelectStepVm : CalibrationStepVm
    {
        /// <summary>
        /// Source of stored device configurations, searched by device id in
        /// OnSelectedDeviceChanged.
        /// </summary>
        private readonly IUnifiedDataRepository dataRepository;
        /// <summary>
        /// Next-action flags. CanMoveNext is true when any of them is set, and a device change or
        /// ResetStep clears all three.
        /// </summary>
        private bool isNextActionCalibrate;
        private bool isNextActionEdit;
        private bool isNextActionCalibrateAgain;
        private bool selectedDeviceDetailsVisible;
        /// <summary>
        /// Stored configuration for the selected device, or a fresh one from CreateConfiguration.
        /// It is null while no device is selected, and OnNextActionEdit copies its speakers.
        /// </summary>
        private Audio.ObservableAudioDeviceConfiguration selectedDeviceData;

        public override bool IsStartOverVisible => false;

        public DeviceSelectStepVm(IUnifiedDataRepository dataRepository, AudioDeviceSelectorVm audioDeviceSelector)
        {
            this.dataRepository = dataRepository;
            AudioDeviceSelector = audioDeviceSelector;
            // Each button sets its own flag and clears the other two, so choosing through the
            // buttons leaves at most one path active.
            NextActionEditButton = new IconChoiceButtonVm(() =>
            {
                IsNextActionEdit = true;
                IsNextActionCalibrateAgain = false;
                IsNextActionCalibrate = false;
            }, Symbol.Speaker, null, SettingsResources.Current.CalibrationStatusViewEditButtonText);
            NextActionCalibrateAgainButton = new IconChoiceButtonVm(() =>
            {
                IsNextActionEdit = false;
                IsNextActionCalibrateAgain = true;
                IsNextActionCalibrate = false; ;
            }, Symbol.Speaker, null, SettingsResources.Current.CalibrationStatusViewRecalibrateButtonText);
        }

        public ICommand NextActionEditCommand { get; set; }

        public ICommand NextActionCalibrateAgainCommand { get; set; }

        public AudioDeviceSelectorVm AudioDeviceSelector { get; }

        public IconChoiceButtonVm NextActionEditButton { get; }

        public IconChoiceButtonVm NextActionCalibrateAgainButton { get; }

        public bool IsNextActionEdit
        {
            get { return isNextActionEdit; }
            set
            {
                // CanMoveNext is derived from all three flags, so every flag setter also raises
                // it, even when the flag value did not change.
                this.RaiseAndSetIfChanged(ref isNextActionEdit, value);
                this.RaisePropertyChanged(nameof(CanMoveNext));
            }
        }

        public bool IsNextActionCalibrate
        {
            get { return isNextActionCalibrate; }
            set
            {
                this.RaiseAndSetIfChanged(ref isNextActionCalibrate, value);
                this.RaisePropertyChanged(nameof(CanMoveNext));
            }
        }

        public bool IsNextActionCalibrateAgain
        {
            get { return isNextActionCalibrateAgain; }
            set
            {
                this.RaiseAndSetIfChanged(ref isNextActionCalibrateAgain, value);
                this.RaisePropertyChanged(nameof(CanMoveNext));
            }
        }

        public bool SelectedDeviceDetailsVisible
        {
            get { return selectedDeviceDetailsVisible; }
            set { this.RaiseAndSetIfChanged(ref selectedDeviceDetailsVisible, value); }
        }

        public override int Order => 1;

        public override CalibrationStep Step => CalibrationStep.DeviceSelect;

        public override ILocalized<string> Title => SettingsResources.Current.CalibrationStep2SelectDeviceTitle;

        /// <summary>
        /// Reads the backing fields directly, so it reflects a flag as soon as its setter has
        /// stored it.
        /// </summary>
        public override bool CanMoveNext => isNextActionCalibrate || isNextActionEdit || isNextActionCalibrateAgain;

        public override bool IsHeaderVisible => false;

        /// <summary>
        /// Edit is checked first and wins over the calibrate flags. For example, a 6-channel device
        /// with NumberOfSpeakers 4 needs identification, so recalibrating leads to SpeakerIdentify.
        /// With 6 speakers on 6 channels it leads to MethodSelect instead.
        /// </summary>
        public override CalibrationStep GetMoveNextStep()
        {
            if (!CanMoveNext)
            {
                throw new InvalidOperationException("Cannot calculate next step if current state prohibits from navigating away.");
            }

            // Go to speaker position step since we want to edit their positions, nothing else.
            if (isNextActionEdit)
            {
                return CalibrationStep.SpeakerPositioning;
            }

            if (isNextActionCalibrateAgain || isNextActionCalibrate)
            {
                if (NeedsToIdentifySpeakers())
                {
                    return CalibrationStep.SpeakerIdentify;
                }
                return CalibrationStep.MethodSelect;
            }
            throw new InvalidOperationException("Cannot calculate next step if current state prohibits from navigating away.");
        }

        public override void OnEnter(CalibrationState calibrationState)
        {
            base.OnEnter(calibrationState);
            // Clears any choice left from an earlier visit, so re-entering the step starts with
            // CanMoveNext false.
            ResetStep();
            // The handler is attached here and removed in OnExit, so selector changes are tracked
            // only while this step is active. OnSelectedDeviceChanged is then called directly to
            // sync the state with the device already selected.
            AudioDeviceSelector.PropertyChanged += OnAudioDeviceSelectorPropertyChanged;
            AudioDeviceSelector.OnOpen();
            OnSelectedDeviceChanged();
        }

        public override void OnExit(bool isMoveNext)
        {
            // The selector is closed and the handler removed on every exit, backward or forward.
            // Only a forward move goes on to build speakers.
            AudioDeviceSelector.OnClose();
            AudioDeviceSelector.PropertyChanged -= OnAudioDeviceSelectorPropertyChanged;

            if (!isMoveNext)
            {
                return;
            }

            if (!CanMoveNext)
            {
                throw new InvalidOperationException("Cannot calculate next step if current state prohibits from navigating away.");
            }

            // Edit keeps the stored speaker layout, while either calibrate flag builds a fresh
            // list from the device's channel count.
            if (isNextActionEdit)
            {
                OnNextActionEdit();
            }
            else if (isNextActionCalibrateAgain || isNextActionCalibrate)
            {
                OnNextActionCalibrate();
            }
            else
            {
                throw new InvalidOperationException("Cannot calculate next step if current state prohibits from navigating away.");
            }
            // The flags are cleared only after the speaker list is written, and base.OnExit runs
            // last.
            ResetStep();
            base.OnExit(isMoveNext);
        }

        /// <summary>
        /// Copies every stored speaker except channel 3 into new ObservableSpeaker objects, so
        /// later changes to the calibration state's speakers do not touch selectedDeviceData. It
        /// also forces FaceDirectionUp to true and carries over the stored calibration kind.
        /// </summary>
        private void OnNextActionEdit()
        {
            var speakers = selectedDeviceData.Speakers;
            var t = new List<Audio.ObservableSpeaker>();
            foreach (var speaker in speakers)
            {
                if (speaker.ChannelNumber != 3)
                {
                    t.Add(new Audio.ObservableSpeaker
                    {
                        ChannelNumber = speaker.ChannelNumber,
                        DisplayNumber = speaker.DisplayNumber,
                        IsDisabled = speaker.IsDisabled,
                        AngleDegrees = speaker.AngleDegrees,
                        DistanceMeters = speaker.DistanceMeters,
                        VolumeDb = speaker.VolumeDb
                    });
                }
            }
            CalibrationState.Speakers = t;
            CalibrationState.FaceDirectionUp = true;
            CalibrationState.CalibrationKind = selectedDeviceData.CalibrationKind;
        }

        /// <summary>
        /// Creates one bare speaker per device channel, skipping index 3. For example, 6 channels
        /// give speakers for channels 0, 1, 2, 4 and 5.
        /// </summary>
        private void OnNextActionCalibrate()
        {
            var t = new List<Audio.ObservableSpeaker>();
            for (int i = 0; i < CalibrationState.Device.NumberOfChannels; i++)
            {
                if (i != 3)
                {
                    t.Add(new Audio.ObservableSpeaker
                    {
                        ChannelNumber = i
                    });
                }
            }

            // The user has ready calibration data if we do not need to do speaker identification.
            if (!NeedsToIdentifySpeakers())
            {
                // Speakers are enabled and numbered 1..n in list order. In the 6-channel example,
                // channels 0, 1, 2, 4 and 5 get display numbers 1 to 5. When identification is
                // needed, these values stay at their defaults.
                for (int i = 0; i < t.Count; i++)
                {
                    t[i].IsDisabled = false;
                    t[i].DisplayNumber = i + 1;
                }
            }

            CalibrationState.Speakers = t;
        }

        /// <summary>
        /// Two independent checks, so each property name is routed to its own handler.
        /// </summary>
        private void OnAudioDeviceSelectorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AudioDeviceSelector.SelectedDevice))
            {
                OnSelectedDeviceChanged();
            }

            if (e.PropertyName == nameof(AudioDeviceSelector.SelectedNumberOfSpeakers))
            {
                OnSelectedNumberOfSpeakersChanged();
            }
        }

        private void OnSelectedDeviceChanged()
        {
            var device = AudioDeviceSelector.SelectedDevice;

            int numberOfSpeakers;
            if (device == null)
            {
                selectedDeviceData = null;
            }
            else
            {
                var audioData = dataRepository.AudioData;
                // Matches stored configurations by AudioDeviceId. SingleOrDefault throws if more
                // than one matches, and when none matches, a new configuration is created for the
                // device.
                selectedDeviceData = audioData.Devices.SingleOrDefault(d => d.AudioDeviceId == device.DeviceId) ?? device.CreateConfiguration();
            }
            // Counts enabled speakers, giving 0 when there is no configuration or no speaker list.
            numberOfSpeakers = selectedDeviceData?.Speakers?.Count(s => !s.IsDisabled) ?? 0;
            if (device != null)
            {
                var numberOfChannels = device.NumberOfChannels;
                // An out-of-range count falls back to all channels. On an 8-channel device, 0 or
                // 10 enabled speakers become 8, while 5 stays 5.
                if (numberOfSpeakers < 1 || numberOfSpeakers > numberOfChannels)
                {
                    numberOfSpeakers = numberOfChannels;
                }
            }
            // The selector, the state's device and the state's count are written together so they
            // agree.
            AudioDeviceSelector.SelectedNumberOfSpeakers = numberOfSpeakers;
            CalibrationState.Device = AudioDeviceSelector.SelectedDevice;
            CalibrationState.NumberOfSpeakers = numberOfSpeakers;

            // Changing the device drops any chosen next action, so the user must choose again for
            // the new device.
            IsNextActionCalibrate = false;
            IsNextActionEdit = false;
            IsNextActionCalibrateAgain = false;

            UpdateSelectedDeviceDetailsVisibility();
        }

        private void OnSelectedNumberOfSpeakersChanged()
        {
            CalibrationState.NumberOfSpeakers = AudioDeviceSelector.SelectedNumberOfSpeakers;
            UpdateSelectedDeviceDetailsVisibility();
        }

        /// <summary>
        /// Uses CalibrationState.Device, which OnSelectedDeviceChanged sets. Identification is
        /// needed whenever the chosen speaker count differs from the device's channel count.
        /// </summary>
        private bool NeedsToIdentifySpeakers()
        {
            var totalChannels = CalibrationState.Device.NumberOfChannels;
            var activeChannels = CalibrationState.NumberOfSpeakers;
            return totalChannels != activeChannels;
        }

        public override void ResetStep()
        {
            IsNextActionCalibrate = false;
            IsNextActionEdit = false;
            IsNextActionCalibrateAgain = false;
        }
    }
}
