/*
 * Shows an optional splash screen on its own background STA thread and lets the startup thread
 * control it. Show starts that thread. The thread loads the splash implementation from two
 * assemblies beside this one through a short-lived DryIoc container, shows it and runs a
 * dispatcher loop. The splashScreen field is set on that thread and read by the forwarding
 * methods, which do nothing while it is null. Closed is raised when the splash screen closes
 * itself. Close detaches the handler first, so Closed is not raised when the screen is closed
 * through Close.
 */
using System.Diagnostics;
using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.Composition;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using System.Windows.Threading;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    public sealed class SplashScreenWrapper
    {
        public const string SplashScreenBaseAssemblyName = "Phoenix.Application.SplashScreenBase.dll";
        public const string SplashScreenAssemblyName = "Phoenix.Application.SplashScreen.dll";
        private ISplashScreen? splashScreen;
        private long registrationElapsedTicks;
        public event EventHandler Closed;

        public SplashScreenWrapper()
        {
        }

        public void Show()
        {
            var thread = new Thread(new ThreadStart(RunSplashScreen)) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public void Close()
        {
            if (splashScreen is not null)
            {
                splashScreen.Closed -= OnSplashScreenClosed;
                splashScreen.Close();
                splashScreen = null;
            }
        }

        public void Close(IPerformanceSensor sensor)
        {
            // The state is captured before Close clears the field, so the registration time is
            // logged only if a splash screen was actually shown.
            bool wasShown = splashScreen is not null;
            Close();
            if (wasShown)
                sensor.LogMeasuredTime(registrationElapsedTicks);
        }

        public void SetReferencePoint()
        {
            splashScreen?.SetReferencePoint();
        }

        public void SetProgressBarIndeterminate()
        {
            splashScreen?.SetProgressBarIndeterminate();
        }

        public void SaveProgressDataOnClose(bool shouldSave)
        {
            splashScreen?.SaveProgressDataOnClose(shouldSave);
        }

        private void RunSplashScreen()
        {
            try
            {
                var shell = GetSplashScreen();
                if (shell is not null)
                {
                    splashScreen = shell;
                    splashScreen.Closed += OnSplashScreenClosed;
                    splashScreen.Show();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // The dispatcher loop runs even when no splash screen was created or an error
            // occurred, which keeps the thread alive. Because it is a background thread, it does
            // not hold up process exit.
            Dispatcher.Run();
        }

        private ISplashScreen? GetSplashScreen()
        {
            var applicationPath = Path.GetDirectoryName(typeof(SplashScreenWrapper).Assembly.Location) ?? ".\\";
            var baseAssemblyLocation = Path.Combine(applicationPath, SplashScreenBaseAssemblyName);
            var assemblyLocation = Path.Combine(applicationPath, SplashScreenAssemblyName);
            // Returns null, so nothing is shown, unless both splash-screen assemblies exist in
            // this assembly's directory.
            if (string.IsNullOrEmpty(baseAssemblyLocation) || !File.Exists(baseAssemblyLocation) ||
                string.IsNullOrEmpty(assemblyLocation) || !File.Exists(assemblyLocation))
            {
                return null;
            }
            using var splashScreenContainer = new Container();
            IRegistrator registrator = splashScreenContainer;
            var stopWatch = Stopwatch.StartNew();
            new StaticSplashScreenConfiguration().RegisterExports(registrator);
            // The content export provider is found by its assembly-qualified name and created by
            // reflection. Only the registration phase is timed, and ElapsedTicks is measured in
            // Stopwatch ticks, whose length depends on Stopwatch.Frequency.
            var exportType = Type.GetType("Galmeria.Phoenix.Application.SplashScreenContentExportProvider, Phoenix.Application.SplashScreen");
            var exportProvider = (IRegisterExports<IRegistrator>)Activator.CreateInstance(exportType);
            exportProvider.RegisterExports(registrator);
            stopWatch.Stop();
            registrationElapsedTicks = stopWatch.ElapsedTicks;
            return splashScreenContainer.Resolve<ISplashScreen>();
        }

        private void OnSplashScreenClosed(object sender, EventArgs args)
        {
            splashScreen!.Closed -= OnSplashScreenClosed;
            splashScreen = null;
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
