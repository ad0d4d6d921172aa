namespace Syrora.MpConfig.Core;

/// <summary>
/// The kind of data store a data accessor reads from.
/// </summary>
public enum DataAccessorType
{
    /// <summary>
    /// A local SQLite database.
    /// </summary>
    SqLite,

    /// <summary>
    /// The PCS backend.
    /// </summary>
    Pcs
}
