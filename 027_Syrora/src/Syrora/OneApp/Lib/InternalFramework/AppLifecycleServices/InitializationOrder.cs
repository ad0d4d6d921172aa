namespace Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;

/// <summary>
/// Members are declared from earliest to latest, so their numeric values rise with timing;
/// inserting one shifts the values after it.
/// </summary>
public enum InitializationOrder
{
    /// <summary>
    /// Initializes before all other services.
    /// </summary>
    First,

    /// <summary>
    /// Initializes before most services.
    /// </summary>
    Early,

    /// <summary>
    /// Default initialization timing.
    /// </summary>
    Default,

    /// <summary>
    /// Initializes after most other services.
    /// </summary>
    Late
}
