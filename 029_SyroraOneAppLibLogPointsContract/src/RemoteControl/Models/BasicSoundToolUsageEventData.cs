/*
 * Holds the details of one sound tool usage event. The primary constructor sets four get-only
 * properties, so they cannot change after creation, and the program id may be null.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

public sealed class BasicSoundToolUsageEventData(int? programId, string volumeType, string toolType, bool isActive)
{
    public int? ProgramId { get; } = programId;
    public string VolumeType { get; } = volumeType;
    public string ToolType { get; } = toolType;
    public bool IsActive { get; } = isActive;
}
