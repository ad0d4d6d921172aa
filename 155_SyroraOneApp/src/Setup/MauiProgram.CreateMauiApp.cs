using Syrora.OneApp.Composition;
using Microsoft.Maui.Hosting;

namespace Syrora.OneApp.Setup;

public static partial class MauiProgram
{
    /// <summary>
    /// The app with its container: the libraries' and modules' compositions (ContainerConfiguration) behind MAUI's
    /// services, the platform's own setup on Android.
    /// </summary>
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();
#if ANDROID
        builder.ConfigureNativeSetup();
#endif
        builder.ConfigureContainer(ContainerConfiguration.Setup());
        return builder.Build();
    }
}
