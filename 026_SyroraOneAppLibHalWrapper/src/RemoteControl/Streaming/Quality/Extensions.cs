/*
 * Translates the hearing-instrument streaming quality enum into the RemoteControl quality values.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Quality;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Quality;

/// <summary>
/// Any value outside the four named members, such as a number cast into the enum, falls to the
/// discard arm and becomes None, the same as No_Active_Stream.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Maps the UtlStreamingQuality returned from hi_state to StreamingQuality used by RemoteControl.
    /// </summary>
    public static StreamingQuality MapToStreamingQuality(this UtlStreamingQuality quality) => quality switch
    {
        UtlStreamingQuality.High_Quality => StreamingQuality.High,
        UtlStreamingQuality.Medium_Quality => StreamingQuality.Medium,
        UtlStreamingQuality.Low_Quality => StreamingQuality.Low,
        UtlStreamingQuality.No_Active_Stream => StreamingQuality.None,
        _ => StreamingQuality.None
    };
}
