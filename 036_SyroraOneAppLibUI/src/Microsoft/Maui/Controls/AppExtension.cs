using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Maui.Controls;

/// <summary>
/// The app's resources and services reached through the running application: resources from its
/// resource dictionaries (merged ones included), services from the app's container.
/// </summary>
public static class AppExtension
{
    public static T GetResource<T>(this Application application, string key)
    {
        if (application.Resources.TryGetValue(key, out var value))
        {
            return (T)value;
        }
        throw new KeyNotFoundException($"The application has no resource '{key}'.");
    }

    public static T ResolveService<T>(this Application application)
        where T : notnull
        => GetServices(application).GetRequiredService<T>();

    public static T ResolveService<T>(this Application application, Type serviceType)
        => (T)GetServices(application).GetRequiredService(serviceType);

    public static object ResolveService(this Application application, Type serviceType)
        => GetServices(application).GetRequiredService(serviceType);

    private static IServiceProvider GetServices(Application application)
        => application.Handler?.MauiContext?.Services
           ?? throw new InvalidOperationException("The application has no services yet (no handler).");
}
