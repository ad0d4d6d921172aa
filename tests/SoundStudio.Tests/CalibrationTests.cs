/*
 * Drives the calibration wizard view model end to end inside a SoundStudioHost, with the UI module
 * registered and dialogs answered by the test's dialog service. The first test writes a core
 * content package holding the calibration sounds. It then walks the device selection, speaker
 * identification, method, face direction and positioning steps with MoveNextCommand. Finally it
 * opens a second host on the same root to read the saved configuration. The second test replaces
 * the audio device service with one that reports no devices and checks that the first step offers
 * nothing to choose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autofac;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables.Audio;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.UI;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;
using Syrora.SoundStudio.UI.Pages.Settings.Calibration;
using Syrora.SoundStudio.UI.Pages.Settings.Calibration.Steps;

namespace SoundStudio.Tests
{
    public class CalibrationTests
    {
        [Fact]
        public void Two_speakers_identified_and_positioned_are_saved_as_the_device_configuration()
        {
            using (var host = new SoundStudioHost(configure: b =>
            {
                b.RegisterModule<UIModule>();
                b.RegisterType<AnsweringDialogService>().As<IDialogService>().SingleInstance();
            }))
            {
                // The core package holds the sounds the calibration plays on the speakers.
                var package = new ContentPackageModel { IsPreset = true };
                package.Sounds.Add(new SoundModel { Id = ObservableAudioData.CalibrationSoundId, Title = "Calibration" });
                package.Sounds.Add(new SoundModel { Id = ObservableAudioData.CalibrationJingleId, Title = "Jingle" });
                // The package goes to core/content/content.dat before the player or the wizard is
                // resolved from the host.
                using (var stream = File.Create(Path.Combine(host.CoreDir, "content", "content.dat")))
                {
                    new XmlSerializer(typeof(ContentPackageModel)).Serialize(stream, package);
                }

                // The player remote control is resolved only so that it exists; the returned value
                // is not used.
                host.Resolve<IPlayerRemoteControl>();
                var wizard = host.Resolve<CalibrationWizardVm>();
                wizard.OnOpen();

                var deviceSelect = (DeviceSelectStepVm)wizard.CurrentStep;
                deviceSelect.AudioDeviceSelector.SelectedNumberOfSpeakers = 2;
                deviceSelect.IsNextActionCalibrate = true;
                wizard.MoveNextCommand.Execute(null);
                var identify = (SpeakerIdentifyStepVm)wizard.CurrentStep;
                // Two entries are marked, matching the two speakers chosen in the first step. The
                // saved configuration is expected to keep them as channels 1 and 4, renumbered 1
                // and 2 for display.
                identify.Speakers[1].IsIdentified = true;
                identify.Speakers[3].IsIdentified = true;
                wizard.MoveNextCommand.Execute(null);
                ((MethodSelectStepVm)wizard.CurrentStep).VolumeChoiceButton.Command.Execute(null);
                wizard.MoveNextCommand.Execute(null);
                ((FaceDirectionSelectStepVm)wizard.CurrentStep).FaceUpChoiceButton.Command.Execute(null);
                wizard.MoveNextCommand.Execute(null);
                var positioning = (CalibrationPositioningStepVm)wizard.CurrentStep;
                // The second argument is the angle that comes back as AngleDegrees, and 330 and 30
                // must survive saving to six decimal places.
                positioning.Speakers[0].Position = new PolarHCPCoordinates2D(3, 330);
                positioning.Speakers[1].Position = new PolarHCPCoordinates2D(3, 30);
                foreach (var speaker in positioning.Speakers)
                {
                    speaker.Volume = 72;
                    // Each speaker gets its volume and is confirmed with DoneCommand before the
                    // final MoveNext; both are expected to be saved with VolumeDb 72.
                    speaker.DoneCommand.Execute(null);
                }

                wizard.MoveNextCommand.Execute(null);

                // Being back at device selection marks the end of the wizard. The configuration is
                // then read through a fresh host on the same root, so the check covers what was
                // written to disk and not in-memory state.
                Assert.IsType<DeviceSelectStepVm>(wizard.CurrentStep);
                using (var restarted = new SoundStudioHost(host.Root))
                {
                    var saved = restarted.Resolve<IAudioSettingsManager>().AudioData.CurrentConfiguration;
                    // Disabled speakers are filtered out, leaving only the two that were
                    // calibrated.
                    var speakers = saved.Speakers.Where(s => !s.IsDisabled).ToList();
                    Assert.Equal(SpeakerCalibrationKind.Volume, saved.CalibrationKind);
                    Assert.Equal(new[] { 1, 4 }, speakers.Select(s => s.ChannelNumber));
                    Assert.Equal(new[] { 1, 2 }, speakers.Select(s => s.DisplayNumber));
                    Assert.Equal(330, speakers[0].AngleDegrees, 6);
                    Assert.Equal(30, speakers[1].AngleDegrees, 6);
                    Assert.All(speakers, s => Assert.Equal(72, s.VolumeDb));
                }
            }
        }

        [Fact]
        public void With_no_active_audio_device_the_calibration_opens_with_no_speakers_to_choose()
        {
            using (var host = new SoundStudioHost(configure: b =>
            {
                b.RegisterModule<UIModule>();
                b.RegisterType<AnsweringDialogService>().As<IDialogService>().SingleInstance();
                // This registration comes after the host's own, so the wizard's device queries all
                // see null devices and empty lists.
                b.RegisterInstance(new NoAudioDevices()).As<IAudioDeviceService>();
            }))
            {
                var wizard = host.Resolve<CalibrationWizardVm>();
                wizard.OnOpen();

                var selector = ((DeviceSelectStepVm)wizard.CurrentStep).AudioDeviceSelector;
                Assert.Null(selector.SelectedDevice);
                Assert.Empty(selector.AvailableNumberOfSpeakers);
            }
        }

        /// <summary>What the audio device service answers when every output device is unplugged.</summary>
        private sealed class NoAudioDevices : IAudioDeviceService
        {
            public event EventHandler CurrentDeviceChanged { add { } remove { } }

            public event EventHandler CurrentDeviceDisconnected { add { } remove { } }

            public event EventHandler DevicesChanged { add { } remove { } }

            public event EventHandler DefaultDeviceChanged { add { } remove { } }

            /// <summary>
            /// Setting the current device is ignored and reading it yields null, as when no device
            /// is plugged in.
            /// </summary>
            public IAudioDevice CurrentDevice { get => null; set { } }

            public IAudioDevice DefaultDevice => null;

            public IEnumerable<IAudioDevice> Devices => Enumerable.Empty<IAudioDevice>();

            public IEnumerable<IAudioDevice> ActiveDevices => Devices;
        }
    }
}
