using Syrora.OneApp.Lib.Diagnostics.AppLogging;
using Syrora.OneApp.Lib.Diagnostics.AppLogging.Export;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.AppLogExport;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Crashlytics;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Logger;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Storage;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
#if ANDROID
using Syrora.OneApp.Lib.Diagnostics.Firebase.Crashlytics;
using Syrora.OneApp.Lib.Diagnostics.Firebase.Logger;
using Syrora.OneApp.Lib.Diagnostics.Firebase.Storage;
#endif
using Syrora.OneApp.Lib.Diagnostics.Performance.PerformanceMeasurement;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using DryIoc;

namespace Syrora.OneApp.Lib.Diagnostics;

/// <summary>
/// Provides methods to configure dependency injection registrations.
/// </summary>
public static class DiagnosticsComposition
{
    /// <summary>
    /// Configures the dependency injection registrations for the provided registrator.
    /// </summary>
    /// <param name="registrator">The registrator instance to configure registrations.</param>
    public static void Configure(IRegistrator registrator)
    {
        // Both measurement services are singletons so every caller shares one registry of ongoing
        // sensors and one publisher.
        registrator.Register<IApplicationStartMeasurementService, ApplicationStartMeasurementService>(Reuse.Singleton);
        registrator.Register<IPerformanceMeasurementService, PerformanceMeasurementService>(Reuse.Singleton);
        registrator.Register<IAppStartService, FinishedSensorLocalLogger>(Reuse.Singleton);
        // RegisterMany exposes the single publisher instance under each of its interfaces, so
        // publishers and trackers see the same subject.
        registrator.RegisterMany<FinishedPerformanceSensorPublisher>(Reuse.Singleton);

        // Open generic registration: each IAppLogger<T> request resolves AppLogger<T> for that T.
        registrator.Register(typeof(IAppLogger<>), typeof(AppLogger<>));
        registrator.Register<ILoggerParameterProvider, LoggerParameterProvider>();
        registrator.Register<ILogFilesDirectoryProvider, LogFileDirectoryProvider>();
        registrator.Register<Microsoft.Extensions.Logging.ILoggerFactory, Serilog.Extensions.Logging.SerilogLoggerFactory>();

        registrator.Register<IAppLoggerConfigurator, AppLoggerConfigurator>();
        // Two registrations of the same service type; consumers resolving a collection of sink
        // configurators receive both.
        registrator.Register<ISerilogSinkConfigurator, FileSinkConfigurator>();
#if ANDROID
        registrator.Register<ISerilogSinkConfigurator, PlatfomSinkConfigurator>();
#endif

        RegisterLogExport(registrator);
        RegisterFirebase(registrator);
    }

    private static void RegisterLogExport(IRegistrator registrator)
    {
        registrator.Register<IRsaEncrypt, RsaEncrypt>();
        registrator.Register<IZipFiles, ZipFiles>();
        registrator.Register<IEncryptionKeyProvider, EncryptionKeyProvider>();
        registrator.Register<IPasswordProvider, PasswordProvider>();
        registrator.Register<ILogFilesProvider, LogFilesProvider>();
        registrator.Register<ILogsPackageExporter, LogsPackageExporter>();
    }

    private static void RegisterFirebase(IRegistrator registrator)
    {
#if ANDROID
        registrator.Register<IFirebaseLoggerConfigurator, FirebaseLoggerConfigurator>();
        registrator.Register<ICrashlyticsWrapper, CrashlyticsWrapper>();
        registrator.Register<IFirebaseStorageWrapper, FirebaseStorageWrapper>();
#endif
    }
}
