/*
 * Starts the WPF application by building the brand composition registrator and running the Phoenix
 * bootstrapper with it. Any exception during startup is shown in a message box, a kill watchdog is
 * started, the failure is logged as fatal if a logger can be resolved, and the main window is
 * closed.
 */
using DryIoc;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Reflection;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.Bootstrapper;
using Galmeria.Phoenix.Application.Composition;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.Genie.Composition;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                base.OnStartup(e);

                var compositionRegistrator = GetBrandCompositionRegistrator();

                PhoenixBootstrapper bootstrapper = new PhoenixBootstrapper();

                bootstrapper.Run(compositionRegistrator, false);

            }
            catch (Exception ex)
            {
                string additionalError = string.Empty;

                // Type load failures keep their real causes in LoaderExceptions, so each one is
                // appended on its own line after a "LoadException: " header.
                if(ex is ReflectionTypeLoadException reflEx)
                {
                    additionalError = string.Join(System.Environment.NewLine, new List<string>
                    {
                        "LoadException: ",
                        string.Join(System.Environment.NewLine, reflEx.LoaderExceptions.Select(x => x.ToString()))
                    });
                }

                string exceptionMessage = string.Format(CultureInfo.CurrentCulture, "{0} {1}", ex.Message, additionalError);
                MessageBox.Show(exceptionMessage, "Unhandled exception");
                // MessageBox.Show blocks, so the watchdog starts only after the user dismisses the
                // message.
                UnhandledExceptionHandler.StartKillApplicationWatchdog(5000);

                // The locator or logger may be missing if startup failed early; the null checks
                // skip logging rather than throw inside the handler.
                ServiceLocator.Current?.TryResolve<ILogging<App>>()?.Fatal(exceptionMessage, ex);

                System.Windows.Application.Current?.MainWindow?.Close();
            }
        }

        private IRegisterExports<IRegistrator> GetBrandCompositionRegistrator()
        {
            // The Genie composition is the only brand returned here.
            return new GenieCompositionExportProvider();
        }
    }
}
