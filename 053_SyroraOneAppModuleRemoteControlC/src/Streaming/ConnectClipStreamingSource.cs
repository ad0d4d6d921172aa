namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming;

/// <summary>Streaming from a ConnectClip.</summary>
public sealed record ConnectClipStreamingSource : StreamingSource;
