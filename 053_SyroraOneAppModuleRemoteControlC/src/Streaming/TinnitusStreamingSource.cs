/*
 * A StreamingSource case that has no members of its own.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming;

/// <summary>
/// Marker record with no data, used as the tinnitus streaming-source case.
/// </summary>
public sealed record TinnitusStreamingSource : StreamingSource;
