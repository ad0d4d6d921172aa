namespace Syrora.OneApp.Lib.Hal.Wrapper.Command;

/// <summary>
/// Represents the resulting type of a command
/// </summary>
public enum ResultType
{
    /// <summary>
    /// Command executed successfully
    /// </summary>
    Success,

    /// <summary>
    /// Command failed during exucution
    /// </summary>
    Failure,

    /// <summary>
    /// Command was cancelled
    /// </summary>
    Cancelled,
}
