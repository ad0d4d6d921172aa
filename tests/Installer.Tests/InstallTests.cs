/*
 * Runs the bootstrapper silently on a TestMachine through InstallerRun. It covers an install with
 * chosen features and market, and modify, repair and uninstall as launched from Add/Remove
 * Programs. It also covers the checks that stop an install: repair not started from there, a
 * required customer code, too little disk, another running instance and a newer bundle. Each test
 * checks the model's FinalResult and what the machine's package registry holds afterwards.
 */
using System.IO;
using Phoenix.Bootstrapper;
using WixToolset.BootstrapperApplicationApi;

namespace Installer.Tests
{
    public class InstallTests
    {
        [Fact]
        public void SilentInstallInstallsChosenFeaturesInChosenMarketAndWritesTheLog()
        {
            using (var machine = new TestMachine())
            {
                // The lowercase "en-gb" is expected back as "en-GB". Switching SoundStudio off
                // drops its content package too, while SoftwareUpdater, left unset, is installed.
                var run = InstallerRun.Silent(machine, LaunchAction.Install, "/market=en-gb", "/soundstudio=off");

                Assert.Equal(ErrorCode.Success, run.Model.FinalResult);
                Assert.True(machine.IsInstalled("Base"));
                Assert.True(machine.IsInstalled("SoftwareUpdater"));
                Assert.False(machine.IsInstalled("SoundStudio"));
                Assert.False(machine.IsInstalled("SoundStudioContent"));
                Assert.Equal("en-GB", run.Model.GetBurnVariable("MarketSelection"));
                Assert.Contains("Apply complete, result: 0x0", run.Log);
                // The bundle log must also appear in the all-users log folder under the same file
                // name.
                Assert.True(File.Exists(Path.Combine(run.Model.MyConfigurationModel.LogFilesAllUsersFolder, Path.GetFileName(run.LogFile))));
            }
        }

        [Fact]
        public void ModifyRepairAndUninstallFromAddRemoveProgramsRunThroughTheEngine()
        {
            using (var machine = new TestMachine())
            {
                // Silent uses ResumeType.Arp for every action except Install, so the following
                // runs behave as if started from Add/Remove Programs.
                InstallerRun.Silent(machine, LaunchAction.Install, "/soundstudio=off");

                // Turning SoundStudio on brings SoundStudioContent with it, and turning the
                // updater off removes the installed updater.
                var modify = InstallerRun.Silent(machine, LaunchAction.Modify, "/soundstudio=on", "/softwareupdater=off");
                Assert.Equal(ErrorCode.Success, modify.Model.FinalResult);
                Assert.True(machine.IsInstalled("SoundStudio"));
                Assert.True(machine.IsInstalled("SoundStudioContent"));
                Assert.False(machine.IsInstalled("SoftwareUpdater"));

                var repair = InstallerRun.Silent(machine, LaunchAction.Repair);
                Assert.Equal(ErrorCode.Success, repair.Model.FinalResult);
                Assert.Contains("Applied execute package: Base, action: Repair", repair.Log);

                var uninstall = InstallerRun.Silent(machine, LaunchAction.Uninstall);
                Assert.Equal(ErrorCode.Success, uninstall.Model.FinalResult);
                // After uninstall, neither a product nor a bundle may remain registered.
                Assert.Empty(machine.Registry.Products);
                Assert.Empty(machine.Registry.Bundles);
            }
        }

        [Fact]
        public void RepairThatIsNotStartedFromAddRemoveProgramsFails()
        {
            using (var machine = new TestMachine())
            {
                // Repair with ResumeType.None is not started from Add/Remove Programs, so the run
                // must end with a General error and install nothing.
                var run = new InstallerRun(machine, LaunchAction.Repair, ResumeType.None, null);

                Assert.Equal(ErrorCode.General, run.Model.FinalResult);
                Assert.Empty(machine.Registry.Products);
            }
        }

        [Fact]
        public void SilentInstallRefusesAConfigurationThatNeedsACustomerCode()
        {
            using (var machine = new TestMachine())
            {
                // The configure callback makes the configuration require a customer code; a silent
                // install given "1234" must end with IllegalCustomerCode.
                var run = new InstallerRun(machine, LaunchAction.Install, ResumeType.None, c => c.CustomerCodeRequired = true, "/customercode=1234");

                Assert.Equal(ErrorCode.IllegalCustomerCode, run.Model.FinalResult);
                Assert.Empty(machine.Registry.Products);
            }
        }

        [Fact]
        public void SilentInstallStopsWithoutDiskRoomBesideAnotherInstanceOrUnderANewerBundle()
        {
            // Each of the four packages claims long.MaxValue / 8 bytes. Their sum, half of
            // long.MaxValue, stays within range yet exceeds any disk.
            using (var machine = new TestMachine(packageSize: long.MaxValue / 8))
            {
                var run = InstallerRun.Silent(machine, LaunchAction.Install);
                Assert.Equal(ErrorCode.NotEnoughDiskspace, run.Model.FinalResult);
                Assert.Empty(machine.Registry.Products);
            }

            using (var machine = new TestMachine())
            using (new System.Threading.Mutex(true, "GENIE_test_other_instance"))
            {
                var run = new InstallerRun(machine, LaunchAction.Install, ResumeType.None, c => c.BlockingMutex = "GENIE_test_other_instance");
                Assert.Equal(ErrorCode.OtherInstanceRunning, run.Model.FinalResult);
            }

            using (var machine = new TestMachine(version: "21.0.0.0"))
            {
                InstallerRun.Silent(machine, LaunchAction.Install);
                machine.WriteBundle("20.5.0.0", 1000);

                var run = InstallerRun.Silent(machine, LaunchAction.Install);
                Assert.Equal(ErrorCode.NewerVersionDetected, run.Model.FinalResult);
            }
        }
    }
}
