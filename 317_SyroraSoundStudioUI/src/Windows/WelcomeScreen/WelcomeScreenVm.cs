/*
 * Loads the show-welcome-screen setting when constructed and exposes it for binding. When the
 * close command runs, the setting is written back and saved only if the user changed it. It also
 * creates its own slideshow view model.
 */
using System.Windows.Input;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Windows.WelcomeScreen
{
    [Component(ownership: Ownership.External)]
    public class WelcomeScreenVm : ReactiveObject
    {
        private readonly IHcpSettingsManager settingsManager;

        /// <summary>
        /// Nullable backing field; the public getter reads null as false.
        /// </summary>
        private bool? showWelcomeScreen;

        public WelcomeScreenVm(IHcpSettingsManager settingsManager)
        {
            this.settingsManager = settingsManager;
            Slideshow = new SlideshowVm();
            showWelcomeScreen = settingsManager.HcpData.ShowWelcomeScreen;
            CloseWindowCommand = new RelayCommand(CloseWindow);
        }

        public bool ShowWelcomeScreen
        {
            get { return showWelcomeScreen.HasValue && showWelcomeScreen.Value; }
            set { this.RaiseAndSetIfChanged(ref showWelcomeScreen, value); }
        }

        public SlideshowVm Slideshow { get; }

        public ICommand CloseWindowCommand { get; }

        private void CloseWindow()
        {
            // The bound value is compared with the stored setting, so closing without a change
            // does no write and no save.
            if (ShowWelcomeScreen != settingsManager.HcpData.ShowWelcomeScreen)
            {
                settingsManager.HcpData.ShowWelcomeScreen = ShowWelcomeScreen;
                settingsManager.Save();
            }
        }
    }
}
