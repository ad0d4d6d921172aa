namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Quality;

/// <summary>
/// Indicates the TWS streaming quality
/// </summary>
public enum StreamingQuality
{
    /// <summary>
    /// no streaming
    /// </summary>
    None = 0,

    /// <summary>
    /// High streaming quality is used
    /// </summary>
    High = 1,

    /// <summary>
    /// Medium streaming quality is used
    /// </summary>
    Medium = 2,

    /// <summary>
    /// Low streaming quality is used
    /// </summary>
    Low = 3
}
