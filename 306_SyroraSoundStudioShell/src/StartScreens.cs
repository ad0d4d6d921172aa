using System;
using System.Threading.Tasks;
using System.Windows;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Dialogs.Setup;
using Syrora.SoundStudio.UI.Infrastructure;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;
using Syrora.SoundStudio.UI.Windows.WelcomeScreen;

namespace Syrora.SoundStudio.Shell
{
    /// <summary>
    /// The screens a start opens while the settings ask for them: the welcome screen, then the setup dialog that asks
    /// for the folder sounds are imported from.
    /// </summary>
    [Component(Lifecycle.Singleton)]
    public sealed class StartScreens
    {
        private readonly IHcpSettingsManager settingsManager;
        private readonly IDialogService dialogService;
        private readonly Func<WelcomeScreenVm> welcomeScreenFactory;

        public StartScreens(IHcpSettingsManager settingsManager, IDialogService dialogService, Func<WelcomeScreenVm> welcomeScreenFactory)
        {
            this.settingsManager = settingsManager;
            this.dialogService = dialogService;
            this.welcomeScreenFactory = welcomeScreenFactory;
        }

        public async Task Show()
        {
            if (settingsManager.HcpData.ShowWelcomeScreen)
            {
                ShowWelcomeScreen(welcomeScreenFactory());
            }

            if (settingsManager.HcpData.ShowSetupScreen)
            {
                await dialogService.ShowDialog<SetupDialogVm>();
            }
        }

        /// <summary>
        /// A window over the main window; closing it closes the welcome screen, which keeps the user's choice of seeing
        /// it at the next start.
        /// </summary>
        private static void ShowWelcomeScreen(WelcomeScreenVm viewModel)
        {
            var window = new Window
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false,
                DataContext = viewModel,
                Content = new ViewModelPresenter { ViewModel = new ViewModelPresenterContract(viewModel) },
            };
            window.Closed += (sender, e) => viewModel.CloseWindowCommand.Execute(null);
            window.ShowDialog();
        }
    }
}
