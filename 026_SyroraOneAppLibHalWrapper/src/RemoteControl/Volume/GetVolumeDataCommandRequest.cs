/*
 * Immutable request holding two flags, set once in the constructor, for left and right streaming.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume;
public sealed class GetVolumeDataCommandRequest
{
    public GetVolumeDataCommandRequest(bool includeLeftStreaming, bool includeRightStreaming)
    {
        IncludeLeftStreaming = includeLeftStreaming;
        IncludeRightStreaming = includeRightStreaming;
    }

    public bool IncludeLeftStreaming { get; }

    public bool IncludeRightStreaming { get; }
}
