using DryIoc;
using MauiPlatformStandIn;
using Mobile.BuildTools.Configuration;
using OneAppCloudServices;
using Syrora.OneApp.Lib.AppMessaging.Composition;
using Syrora.OneApp.Lib.Configuration;
using Syrora.OneApp.Lib.Diagnostics;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.InternalFramework.Composition;
using Syrora.OneApp.Lib.Networking;
using Syrora.OneApp.Lib.Storage.Composition;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.User;
using Syrora.OneApp.Lib.LogPoints.Composition;

namespace OneApp.Libs.Tests;

/// <summary>
/// The libraries composed as the app composes them, on a stand-in phone (files under a temporary
/// directory) with the app settings pointing at the loopback cloud stand-in.
/// </summary>
internal sealed class AppHost : IDisposable
{
    public const string CcsAuthorizationKey = "ccs-test-key";
    public const string CoreDumpSubscriptionKey = "coredump-test-key";

    public AppHost()
    {
        Root = Directory.CreateTempSubdirectory("oneapp-").FullName;
        PhonePlatform.Install(Root);
        PhonePlatform.Network.NetworkAccess = Microsoft.Maui.Networking.NetworkAccess.Internet;
        Environment.SetEnvironmentVariable("HOME", Root);
        Cloud = new CloudServer(FreePort(), CcsAuthorizationKey, CoreDumpSubscriptionKey);
        ConfigurationManager.Init(new Dictionary<string, string> { ["app.config"] = AppConfig(Cloud.BaseAddress) });

        Container = new Container();
        InternalFrameworkComposition.Configure(Container);
        ConfigurationComposition.Configure(Container);
        DiagnosticsComposition.Configure(Container);
        StorageComposition.Configure(Container);
        AppMessagingComposition.Configure(Container);
        NetworkingComposition.Configure(Container);
        UserComposition.Configure(Container);
        LogPointsComposition.Configure(Container);
        // Lib.UI (036) as the app composes it: its localizer reads the app's string resources.
        Syrora.OneApp.Lib.UI.UiComposition.Configure(Container);
        // The phone's country and device info: 030's Android classes (registered as its Android composition does) on the
        // stand-in Android phone, set to English (UK).
        Java.Util.Locale.Default = new Java.Util.Locale("en", "GB");
        AndroidPlatformStandIn.AndroidPhone.Install(PhonePlatform.App.PackageName);
        Container.Register<IDeviceCountryProvider, Syrora.OneApp.Lib.MobileDevice.Android.Location.DeviceCountryProviderAndroid>(Reuse.Singleton);
        Container.Register<Syrora.OneApp.Lib.MobileDevice.Contracts.IDeviceInfo, Syrora.OneApp.Lib.MobileDevice.Android.DeviceInfoAndroid>();
        Container.Register<Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.INativeServiceProvider, Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.NativeServiceProvider>();
        Container.Register<Syrora.OneApp.Lib.MobileDevice.Android.IAppContextProvider, Syrora.OneApp.Lib.MobileDevice.Android.Background.ContextValue>();
    }

    public string Root { get; }

    public CloudServer Cloud { get; }

    public Container Container { get; }

    public T Resolve<T>() => Container.Resolve<T>();

    /// <summary>Runs the app start services as the app does, in their order.</summary>
    public void StartServices()
    {
        foreach (var service in Container.ResolveMany<IAppStartService>().OrderBy(s => s.Order))
            service.Start();
    }

    public void Dispose()
    {
        Container.Dispose();
        Cloud.Dispose();
    }

    private static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static string AppConfig(string cloudAddress) => $"""
        <configuration>
          <appSettings>
            <add key="AppInfo_ApplicationType" value="OneApp" />
            <add key="AppInfo_Brand" value="TestBrand" />
            <add key="HAL_ApplicationHiidReleaseType" value="Final" />
            <add key="HAL_SupportedHearingInstruments" value="2" />
            <add key="Version_Major" value="1" />
            <add key="Version_Minor" value="2" />
            <add key="Version_Patch" value="3" />
            <add key="Version_BuildId" value="45" />
            <add key="Log_MinimumLevel" value="Debug" />
            <add key="Log_FileCount" value="3" />
            <add key="Log_FileSize" value="1000000" />
            <add key="Log_EnableLoggingSensitiveData" value="true" />
            <add key="Ccs_System" value="test" />
            <add key="Ccs_Endpoint" value="{cloudAddress}" />
            <add key="Ccs_AuthorizationKey" value="{CcsAuthorizationKey}" />
            <add key="Ccs_Environment" value="dev" />
            <add key="Ccs_Module" value="oneapp" />
            <add key="Ccs_ConfigurationId" value="cfg" />
            <add key="App_CapabilityName" value="OneApp" />
            <add key="App_CapabilityVersion" value="1.0" />
            <add key="CoreDumpLogging_CapabilityName" value="CoreDumpLogging" />
            <add key="CoreDumpLogging_CapabilityVersion" value="1.0" />
            <add key="FeatureToggle_AreLogsAttachedToCustomerSupportEmail" value="true" />
            <add key="Identity_CapabilityName" value="Identity" />
            <add key="Identity_CapabilityVersion" value="1.0" />
            <add key="DataLocation_CapabilityName" value="DataLocation" />
            <add key="DataLocation_CapabilityVersion" value="1.0" />
            <add key="Consent_CapabilityName" value="Consent" />
            <add key="Consent_CapabilityVersion" value="1.0" />
            <add key="ConsentDefinitionId_AnonymousData" value="6c1d1b7e-3f55-4a5e-9b0e-2d3c4b5a6f70" />
            <add key="ConsentDefinitionVersion_AnonymousData" value="1.0" />
            <add key="Godzilla_CapabilityName" value="EventDataCatalog" />
            <add key="Godzilla_CapabilityVersion" value="1.0" />
            <add key="Godzilla_LogLevel" value="Debug" />
            <add key="Godzilla_Environment" value="dev" />
            <add key="Godzilla_TestIdentifier" value="test" />
            <add key="Godzilla_InstrumentationKey" value="analytics-test-key" />
            <add key="Godzilla_BrandSuffix" value="" />
          </appSettings>
        </configuration>
        """;
}
