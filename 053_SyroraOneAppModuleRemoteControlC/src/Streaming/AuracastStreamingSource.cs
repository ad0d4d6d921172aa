namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming;

/// <summary>
/// Defaults give an empty name and a disconnected state. Record equality compares both values.
/// </summary>
public sealed record AuracastStreamingSource(
    string Name = "",
    bool IsConnected = false
) : StreamingSource;
