/*
 * Checks four positions with the weight calculator. A sound at the parking radius gets no weight
 * at all. A background sound gets one equal weight on every speaker it reaches. A sound on the
 * scene radius at 0 degrees comes from a single speaker. A point sound at the centre has the same
 * total power as the background.
 */
using System.Linq;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.PlayerInterfaces;
using Syrora.SoundStudio.Logic.Contracts;

namespace SoundStudio.Tests
{
    public class SpeakerWeightTests
    {
        [Fact]
        public void Parked_sounds_are_silent_backgrounds_are_even_and_a_sound_at_a_speaker_comes_from_it_alone()
        {
            using (var host = new SoundStudioHost())
            {
                host.Resolve<IPlayerRemoteControl>();
                var calculator = host.Resolve<ISoundWeightCalculator>();

                var parked = calculator.CalculateWeights(new PolarHCPCoordinates2D(ObservableScene.ParkingSpaceRadius, 0), false, 1);
                var background = calculator.CalculateWeights(new PolarHCPCoordinates2D(0, 0), true, 1);
                var atSpeaker = calculator.CalculateWeights(new PolarHCPCoordinates2D(ObservableScene.SceneRadius, 0), false, 1);
                var centre = calculator.CalculateWeights(new PolarHCPCoordinates2D(0, 0), false, 1);

                Assert.All(parked, w => Assert.Equal(0, w));
                Assert.Single(background.Where(w => w > 0).Distinct());
                // Weights of 0.001 or less count as silent here, so small leakage to other
                // speakers does not fail the check.
                Assert.Single(atSpeaker.Where(w => w > 0.001));
                // The sum of squared weights is the power a position gives; the centre and the
                // background must agree to three decimals.
                Assert.Equal(background.Sum(w => w * w), centre.Sum(w => w * w), 3);
            }
        }
    }
}
