/*
 * Program id and label for a program change event. The id may be null, while the label is a
 * non-nullable string.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

public sealed class ProgramChangedEventDescription
{
    public ProgramChangedEventDescription(int? programId, string programLabel)
    {
        this.ProgramId = programId;
        this.ProgramLabel = programLabel;
    }

    public int? ProgramId { get; }

    public string ProgramLabel { get; }
}
