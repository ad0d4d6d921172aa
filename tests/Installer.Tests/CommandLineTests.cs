/*
 * Checks how CommandLineHandler turns installer arguments into settings. Switches may start with
 * "/" or "-", and on/off values are read regardless of case. A /config file's values override the
 * matching switches, and values that are absent or unreadable stay null. A missing config file
 * sets ErrorUserSettings, while the other switches still apply.
 */
using System.IO;
using Phoenix.Bootstrapper;

namespace Installer.Tests
{
    public class CommandLineTests
    {
        [Fact]
        public void SilentCommandLineSwitchesAreRead()
        {
            // "market=ignored" has no prefix, so Market must stay "en-GB" from the prefixed
            // switch. "OFF" and "on" show that the values ignore case, and "-CustomerCode" shows
            // the dash prefix with a mixed-case name.
            var handler = new CommandLineHandler(new[]
            {
                "/market=en-GB", "-CustomerCode=1234", "/language=de", "/installfolder=/opt/fitting",
                "/softwareupdater=OFF", "/soundstudio=on", "/mediatype=DVD", "market=ignored",
            });

            Assert.Equal("en-GB", handler.Market);
            Assert.Equal("1234", handler.CustomerCode);
            Assert.Equal("de", handler.Language);
            Assert.Equal("/opt/fitting", handler.TargetPath);
            Assert.False(handler.InstallSoftwareUpdater);
            Assert.True(handler.InstallSoundStudio);
            Assert.Equal("DVD", handler.MediaType);
            Assert.False(handler.ErrorUserSettings);
        }

        [Fact]
        public void ConfigFileWinsOverSwitchesAndAbsentValuesStayUnset()
        {
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "<Configuration><LicenseCode>9876</LicenseCode><SelectedMarket>de-DE</SelectedMarket><InstallSoundStudio>false</InstallSoundStudio></Configuration>");
                // The file sets the code, the market and SoundStudio, so these beat /market and
                // /soundstudio. "maybe" is neither on nor off, so InstallSoftwareUpdater stays
                // null. /language is not in the file and still comes from the switch.
                var handler = new CommandLineHandler(new[] { "/config=" + file, "/market=en-GB", "/soundstudio=on", "/softwareupdater=maybe", "/language=fr" });

                Assert.Equal("9876", handler.CustomerCode);
                Assert.Equal("de-DE", handler.Market);
                Assert.False(handler.InstallSoundStudio);
                Assert.Null(handler.InstallSoftwareUpdater);
                Assert.Null(handler.TargetPath);
                Assert.Equal("fr", handler.Language);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void MissingConfigFileIsAnErrorAndSwitchesStillCount()
        {
            // "/c=" is taken as the config switch. The file doesn't exist, so ErrorUserSettings is
            // set, yet /market is still read.
            var handler = new CommandLineHandler(new[] { "/c=" + Path.Combine(Path.GetTempPath(), "no-such-config.xml"), "/market=en-GB" });

            Assert.True(handler.ErrorUserSettings);
            Assert.Equal("en-GB", handler.Market);
        }
    }
}
