using System;
using System.Globalization;
using System.Reactive.Concurrency;
using System.Windows.Threading;
using Autofac;
using ReactiveUI;
using Splat;
using Syrora.SoundStudio.Communication;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Integration;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Player;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.Shell.Intrastructure;
using Syrora.SoundStudio.SoundStatistics;
using Syrora.SoundStudio.UI;

namespace Syrora.SoundStudio.Shell
{
    /// <summary>
    /// Builds the container of the program from the modules of its parts, makes it the resolver of the views, starts
    /// telemetry and puts the cultures saved in the settings in force.
    /// </summary>
    public sealed class AppBootstrapper
    {
        public IContainer Container { get; private set; }

        public void Start()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<CoreModule>();
            builder.RegisterModule<LocalizationModule>();
            builder.RegisterModule<DataModule>();
            builder.RegisterModule<PlayerModule>();
            builder.RegisterModule<SoundStatisticsModule>();
            builder.RegisterModule<LogicModule>();
            builder.RegisterModule<IntegrationModule>();
            builder.RegisterModule<CommunicationModule>();
            builder.RegisterModule<UIModule>();
            builder.RegisterModule<ShellModule>();
            Container = builder.Build();

            Locator.SetLocator(new AutofacDependencyResolver(Container));
            // The locator's registrations leave ReactiveUI's main-thread scheduler on the thread pool; the view models
            // observe on it to reach the UI, so it is the dispatcher of this thread, the one the application runs on.
            RxApp.MainThreadScheduler = new DispatcherScheduler(Dispatcher.CurrentDispatcher);
            TelemetryLogging.InitialiseLogging();
            ApplySavedCultures();
            Container.Resolve<IResourcesManager>();
        }

        public void Stop()
        {
            TelemetryLogging.FinaliseLogging();
            Container?.Dispose();
            Container = null;
        }

        private void ApplySavedCultures()
        {
            var hcpData = Container.Resolve<IUnifiedDataRepository>().HcpData;
            var cultures = Container.Resolve<ICurrentCultureManager>();
            cultures.UiCulture = ToCulture(hcpData.ApplicationCulture) ?? CultureInfo.CurrentUICulture;
            cultures.ContentCulture = ToCulture(hcpData.ContentCulture) ?? cultures.UiCulture;
        }

        private static CultureInfo ToCulture(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            try
            {
                return CultureInfo.GetCultureInfo(name);
            }
            catch (CultureNotFoundException)
            {
                return null;
            }
        }
    }
}
