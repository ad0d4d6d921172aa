namespace Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;

/// <summary>
/// Service that can run services when the app starts (under the Splash screen).
/// </summary>
public interface IAppStartService : IDisposable
{
    /// <summary>
    /// Implementers that do not override this run in the Default slot.
    /// </summary>
    InitializationOrder Order => InitializationOrder.Default;
    void Start();
}
