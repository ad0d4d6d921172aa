namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming;

/// <summary>Streaming from a TV adapter or an EduMic, under the device's name.</summary>
public sealed record TvaStreamingSource(string Name = "") : StreamingSource;
