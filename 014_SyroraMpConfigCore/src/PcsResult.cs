namespace Syrora.MpConfig.Core;

/// <summary>
/// Indicates the success or failure of a PCS query.
/// </summary>
public enum PcsResult
{
    /// <summary>
    /// Successful retrieval of an item.
    /// </summary>
    Succes,
    
    /// <summary>
    /// Failure retrieving an item.
    /// </summary>
    Failure
}
