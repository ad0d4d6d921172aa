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
    /// Initializes before the app start services that need it, e.g. the database connection.
    /// </summary>
    BeforeAppStart,

    /// <summary>
    /// Initializes before most services.
    /// </summary>
    Early,

    /// <summary>
    /// Initializes after the early services, before the ones of medium priority.
    /// </summary>
    Higher,

    /// <summary>
    /// Initializes once the stored items have been migrated.
    /// </summary>
    AfterStorageItemMigration,

    /// <summary>
    /// Initializes once the framework services are initialized.
    /// </summary>
    Initialized,

    /// <summary>
    /// Initializes between the higher-priority and the default services.
    /// </summary>
    Medium,

    /// <summary>
    /// Default initialization timing.
    /// </summary>
    Default,

    /// <summary>
    /// Initializes right after the default services of the app-ready action.
    /// </summary>
    RightAfterActionAppReady,

    /// <summary>
    /// Initializes after most other services.
    /// </summary>
    Late
}
