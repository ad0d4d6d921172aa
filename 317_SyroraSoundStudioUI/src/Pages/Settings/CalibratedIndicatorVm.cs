/*
 * Keeps IsCalibrated in step with whether the current speaker configuration belongs to the device
 * now in use and has a calibration kind other than None. OnOpen subscribes to both change events
 * and computes the flag once, because no event may fire before the view shows it. OnClose
 * unsubscribes, so the singleton stops reacting while closed.
 */
using System;
using ReactiveUI;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure;

namespace Syrora.SoundStudio.UI.Pages.Settings
{
    /// <summary>
    /// Shows whether the speakers of the audio device in use are calibrated.
    /// </summary>
    [Component(Lifecycle.Singleton)]
    public sealed class CalibratedIndicatorVm : LifetimeAwareViewModel
    {
        private readonly IAudioSettingsManager audioSettings;
        private readonly IAudioDeviceService audioDeviceService;
        private bool isCalibrated;

        public CalibratedIndicatorVm(IAudioSettingsManager audioSettings, IAudioDeviceService audioDeviceService)
        {
            this.audioSettings = audioSettings;
            this.audioDeviceService = audioDeviceService;
        }

        public bool IsCalibrated
        {
            get { return isCalibrated; }
            // Only Update writes the flag, and RaiseAndSetIfChanged notifies only on a real
            // change.
            private set { this.RaiseAndSetIfChanged(ref isCalibrated, value); }
        }

        public override void OnOpen()
        {
            base.OnOpen();
            audioSettings.ConfigurationChanged += OnChanged;
            audioDeviceService.CurrentDeviceChanged += OnChanged;
            Update();
        }

        public override void OnClose()
        {
            audioSettings.ConfigurationChanged -= OnChanged;
            audioDeviceService.CurrentDeviceChanged -= OnChanged;
            base.OnClose();
        }

        /// <summary>
        /// Both events share this handler; their arguments are ignored and the flag is recomputed
        /// from scratch.
        /// </summary>
        private void OnChanged(object sender, EventArgs e)
        {
            Update();
        }

        private void Update()
        {
            var configuration = audioSettings.AudioData.CurrentConfiguration;
            // Example: a configuration made for device A with Volume calibration gives false once
            // device B becomes current, and true again when A returns.
            IsCalibrated = configuration != null
                           && configuration.AudioDeviceId == audioDeviceService.CurrentDevice?.DeviceId
                           && configuration.CalibrationKind != SpeakerCalibrationKind.None;
        }
    }
}
