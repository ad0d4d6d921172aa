using System;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Result from the PCS SDK for updating documents.
/// </summary>
[Serializable]
public class UpdateResult
{
    /// <summary>
    /// Indicates if the PCS SDK was able to update the document.
    /// </summary>
    public bool Success { get; set; }
    
    /// <summary>
    /// If applicable, this is an exception related to the <see cref="Success"/>false.
    /// </summary>
    public Exception RelatedException { get; set; }
}
