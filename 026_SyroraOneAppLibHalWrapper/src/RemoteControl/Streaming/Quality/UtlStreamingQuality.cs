/*
 * A higher number means lower quality, and 0 means there is no active stream.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Quality;

public enum UtlStreamingQuality
{
    No_Active_Stream = 0,
    High_Quality = 1,
    Medium_Quality = 2,
    Low_Quality = 3
}
