using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming;

/// <summary>
/// The streaming state of both instruments and the side reported last.
/// </summary>
public sealed record StreamingStateMergedModel(StreamingState? Left, StreamingState? Right, Side? LastUpdatedSide = null)
{
    public bool IsAnyStreamingActiveOnAnySide() => Left.IsAnyStreamingActive() || Right.IsAnyStreamingActive();

    public bool IsDeviceStreamingActiveOnAnySide() => Left.IsDeviceStreamingActive() || Right.IsDeviceStreamingActive();

    /// <summary>
    /// Every connected side streams from a device; no connected side means false.
    /// </summary>
    public bool IsDeviceStreamingActiveOnAllSides() =>
        (Left != null || Right != null)
        && (Left == null || Left.IsDeviceStreamingActive())
        && (Right == null || Right.IsDeviceStreamingActive());

    public bool IsPhoneStreamingActiveOnAnySide() => Left.IsPhoneStreamingActive() || Right.IsPhoneStreamingActive();
}
