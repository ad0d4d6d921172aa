/*
 * Immutable per-program record built by RemoteControlAnalyticsLogger, with Category already
 * reduced to "Generic" or "Streaming", before it is copied into the log-points type.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints;

public class ProgramLogData(int id, string category, bool isBoostable, bool isTinnitus, bool isStreamigEqualizerAvailable)
{
    public int Id { get; } = id;
    public string Category { get; } = category;
    public bool IsBoostable { get; } = isBoostable;
    public bool IsTinnitus { get; } = isTinnitus;
    public bool IsStreamigEqualizerAvailable { get; } = isStreamigEqualizerAvailable;
}
