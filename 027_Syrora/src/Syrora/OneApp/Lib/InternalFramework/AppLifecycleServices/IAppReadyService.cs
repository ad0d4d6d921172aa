namespace Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;

/// <summary>
/// Service that can run services when the app is ready (above the splash screen).
/// </summary>
public interface IAppReadyService : IDisposable
{
    /// <summary>
    /// Implementers that do not override this run in the Default slot.
    /// </summary>
    InitializationOrder Order => InitializationOrder.Default;
    void Start();
}
