namespace Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;

/// <summary>
/// Service that can started/stop depending on the App is in the background. Device network interface dependant.
/// </summary>
public interface IRunInForeground
{
    bool ShouldStartOnAppLaunch { get; }

    /// <summary>
    /// Implementers that do not override this are ordered in the Default slot.
    /// </summary>
    InitializationOrder Order => InitializationOrder.Default;

    void Start();

    void Stop();
}
