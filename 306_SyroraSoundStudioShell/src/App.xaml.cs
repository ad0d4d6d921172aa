using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autofac;
using Syrora.SoundStudio.UI.Infrastructure.Windows;

namespace Syrora.SoundStudio.Shell
{
    /// <summary>
    /// The WPF application: shows the main window, and applies the command line of the first start and of every
    /// later start that hands over to this instance.
    /// </summary>
    public partial class App : Application
    {
        private readonly AppBootstrapper bootstrapper;
        private readonly SplashScreen splashScreen;
        private MainWindow mainWindow;

        public App(AppBootstrapper bootstrapper, SplashScreen splashScreen)
        {
            this.bootstrapper = bootstrapper;
            this.splashScreen = splashScreen;
            InitializeComponent();
        }

        /// <summary>
        /// A later start of the program handed its command line over: apply it and bring the window to the front.
        /// </summary>
        public void Activate(IReadOnlyCollection<string> commandLine)
        {
            Dispatcher.Invoke(() =>
            {
                ApplyCommandLine(commandLine, false);
                if (mainWindow != null)
                {
                    if (mainWindow.WindowState == WindowState.Minimized)
                    {
                        mainWindow.WindowState = WindowState.Normal;
                    }

                    mainWindow.Activate();
                }
            });
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            mainWindow = bootstrapper.Container.Resolve<MainWindow>();
            MainWindow = mainWindow;
            mainWindow.Show();
            splashScreen?.Close(TimeSpan.Zero);
            ApplyCommandLine(Environment.GetCommandLineArgs().Skip(1).ToList(), true);
            _ = bootstrapper.Container.Resolve<StartScreens>().Show();
        }

        private void ApplyCommandLine(IReadOnlyCollection<string> commandLine, bool applicationStart)
        {
            var result = bootstrapper.Container.Resolve<CommandLineHandler>().Handle(commandLine, applicationStart);
            if (result == CommandLineResult.Close)
            {
                Shutdown();
                return;
            }

            if (mainWindow?.ViewModel != null && result == CommandLineResult.Screenshots)
            {
                mainWindow.ViewModel.EnableScreenshotsGeneration = true;
            }
        }
    }
}
