namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints.Loggers;

/// <summary>
/// A logger of sound control telemetry (battery states of the instruments).
/// </summary>
public interface ISoundControlTelemetryLogger
{
}
