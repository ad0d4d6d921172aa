namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming;

/// <summary>
/// What the instruments stream from.
/// </summary>
public abstract record StreamingSource;
