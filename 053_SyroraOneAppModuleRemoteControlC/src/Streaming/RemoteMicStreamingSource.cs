namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming;

/// <summary>Streaming from the phone's microphone (remote microphone).</summary>
public sealed record RemoteMicStreamingSource : StreamingSource;
