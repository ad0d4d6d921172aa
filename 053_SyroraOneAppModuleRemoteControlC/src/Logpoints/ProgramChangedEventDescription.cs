/*
 * Program id and label describing one side of a program change.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints;

public class ProgramChangedEventDescription(int? programId, string? programLabel)
{
    public int? ProgramId { get; } = programId;
    public string? ProgramLabel { get; } = programLabel;
}
