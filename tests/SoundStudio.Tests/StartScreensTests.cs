/*
 * Runs the start screens with the UI and shell modules and a dialog service that answers dialogs
 * through its Answer callback. It then checks that a first start shows only the setup dialog, and
 * that the import folder chosen there is kept for the next start.
 */
using System.IO;
using System.Linq;
using Autofac;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Shell;
using Syrora.SoundStudio.UI;
using Syrora.SoundStudio.UI.Dialogs.Setup;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;

namespace SoundStudio.Tests
{
    public class StartScreensTests
    {
        [Fact]
        public void A_first_start_asks_for_the_import_folder_and_keeps_the_answer()
        {
            using (var host = new SoundStudioHost(configure: b =>
            {
                b.RegisterModule<UIModule>();
                b.RegisterModule<ShellModule>();
                // Registered in configure, after the program's modules, so it replaces their
                // dialog service. SingleInstance makes the object resolved below the same one
                // StartScreens uses.
                b.RegisterType<AnsweringDialogService>().As<IDialogService>().SingleInstance();
            }))
            {
                var folder = Path.Combine(host.Root, "My sounds");
                var dialogs = (AnsweringDialogService)host.Resolve<IDialogService>();
                // The answer sets the import folder and presses Yes as a user would; the casts
                // throw for any other dialog.
                dialogs.Answer = dialog =>
                {
                    ((SetupDialogVm)dialog).ImportPath = folder;
                    ((SetupDialogVm)dialog).YesCommand.Execute(null);
                };
                // The welcome screen is a WPF window.
                host.Resolve<IHcpSettingsManager>().HcpData.ShowWelcomeScreen = false;

                // Waited on, so the asserts below see the settings only after the dialog has been
                // answered.
                host.Resolve<StartScreens>().Show().Wait();

                Assert.IsType<SetupDialogVm>(dialogs.Shown.Single());
                using (var restarted = new SoundStudioHost(host.Root))
                {
                    var data = restarted.Resolve<IHcpSettingsManager>().HcpData;
                    Assert.Equal(folder, data.DefaultImportSoundsPath);
                    // ShowSetupScreen is false after the answer, so the next start does not ask
                    // again.
                    Assert.False(data.ShowSetupScreen);
                }
            }
        }
    }
}
