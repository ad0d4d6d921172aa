/*
 * Sets language, scene units and autoplay on the settings manager, saves them, and checks that a
 * second host on the same root folder reads them back as on the next start.
 */
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Model;

namespace SoundStudio.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void Language_units_and_autoplay_are_kept_for_the_next_start()
        {
            using (var host = new SoundStudioHost())
            {
                var settings = host.Resolve<IHcpSettingsManager>();
                settings.HcpData.ApplicationCulture = "de-DE";
                settings.HcpData.SceneUnits = MeasurementUnits.Feet;
                settings.HcpData.AutoplayScenes = true;

                // Save writes the three values; the restarted host below can only read back what
                // was saved here.
                settings.Save();

                using (var restarted = new SoundStudioHost(host.Root))
                {
                    var data = restarted.Resolve<IHcpSettingsManager>().HcpData;
                    Assert.Equal("de-DE", data.ApplicationCulture);
                    Assert.Equal(MeasurementUnits.Feet, data.SceneUnits);
                    Assert.True(data.AutoplayScenes);
                }
            }
        }
    }
}
