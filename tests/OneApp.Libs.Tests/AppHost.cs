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
/// directory) with the app's settings, their cloud endpoint the loopback cloud stand-in.
/// </summary>
internal sealed class AppHost : IDisposable
{
    public const string CoreDumpSubscriptionKey = "coredump-test-key";

    public AppHost()
    {
        Root = Directory.CreateTempSubdirectory("oneapp-").FullName;
        PhonePlatform.Install(Root);
        PhonePlatform.Network.NetworkAccess = Microsoft.Maui.Networking.NetworkAccess.Internet;
        Environment.SetEnvironmentVariable("HOME", Root);
        // The app's own settings (155's app.config, beside the tests), with its cloud endpoint at this host's cloud stand-in.
        ConfigurationManager.Init();
        var settings = ConfigurationManager.Current.AppSettings;
        Cloud = new CloudServer(FreePort(), settings["Ccs_AuthorizationKey"], CoreDumpSubscriptionKey);
        settings["Ccs_Endpoint"] = Cloud.BaseAddress;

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
}
