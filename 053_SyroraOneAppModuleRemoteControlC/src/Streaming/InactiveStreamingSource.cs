/*
 * A StreamingSource case that has no members of its own.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming;

/// <summary>
/// Marker record with no data, used as the inactive streaming-source case.
/// </summary>
public sealed record InactiveStreamingSource : StreamingSource;
