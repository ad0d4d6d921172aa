/*
 * Builds a speaker configuration for the current audio device with volume calibration and one
 * speaker disabled, makes it current and saves it. It then checks that the weight calculator gives
 * that speaker nothing, and that a restarted host reads back the same device and the disabled
 * speaker.
 */
using System.Linq;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.PlayerInterfaces;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Player;

namespace SoundStudio.Tests
{
    public class SpeakerSetupTests
    {
        [Fact]
        public void A_calibrated_setup_with_a_disabled_speaker_takes_effect_in_the_player_and_is_kept()
        {
            using (var host = new SoundStudioHost())
            {
                // The player is resolved before the device and weight services are used, as in
                // SpeakerWeightTests; the result is not kept.
                host.Resolve<IPlayerRemoteControl>();
                var device = host.Resolve<IAudioDeviceService>().CurrentDevice;
                var configuration = device.CreateConfiguration();
                configuration.AudioDeviceId = device.DeviceId;
                configuration.AudioDeviceTitle = device.DeviceName;
                configuration.CalibrationKind = SpeakerCalibrationKind.Volume;
                // The first speaker strictly between 0 and 90 degrees is disabled; First throws if
                // the device's layout has no such speaker.
                var disabled = configuration.Speakers.First(s => s.AngleDegrees > 0 && s.AngleDegrees < 90);
                disabled.IsDisabled = true;
                var settings = host.Resolve<IAudioSettingsManager>();

                settings.SetAsCurrent(configuration);
                settings.Save();

                // A sound at distance 5, right at the disabled speaker's angle, must get zero
                // weight on that speaker's channel while other channels still carry it, so the sum
                // stays above zero.
                var weights = host.Resolve<ISoundWeightCalculator>().CalculateWeights(new PolarHCPCoordinates2D(5, disabled.AngleDegrees), false, 1);
                Assert.Equal(0, weights[disabled.ChannelNumber]);
                Assert.True(weights.Sum() > 0);
                using (var restarted = new SoundStudioHost(host.Root))
                {
                    var current = restarted.Resolve<IAudioSettingsManager>().AudioData.CurrentConfiguration;
                    Assert.Equal(device.DeviceId, current.AudioDeviceId);
                    Assert.True(current.Speakers.Single(s => s.ChannelNumber == disabled.ChannelNumber).IsDisabled);
                }
            }
        }
    }
}
