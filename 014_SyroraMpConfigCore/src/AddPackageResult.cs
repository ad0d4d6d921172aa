using System;

namespace Syrora.MpConfig.Core;

/// <summary>
/// A result of adding a package to the backend (implementation).
/// </summary>
[Serializable]
public class AddPackageResult
{
    /// <summary>
    /// The status of the operation.
    /// </summary>
    public AddPackageStatus Status { get; set; }

    /// <summary>
    /// When an error occurs we will provide this is a message that explains what went wrong.
    /// For a more throrough description of what went wrong, see <see cref="RelatedException"/>
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// The exception related to what went wrong.
    /// </summary>
    public Exception RelatedException { get; set; }

    /// <summary>
    /// Culture invariant string to represents this instance.
    /// </summary>
    /// <returns>A string representing this instance.</returns>
    public override string ToString()
    {
        // Interpolation prints the exception through its ToString, message and stack trace
        // included. A null shows as ''.
        return $"Status: '{this.Status}', Message: '{this.Message}', RelatedException: '{this.RelatedException}'";
    }
}
