/*
 * Immutable per-program data for LogProgramsStateChangedEvent, with the category given as a
 * string.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

public sealed record ProgramLogData(
    int Id,
    string Category,
    bool IsBoostable,
    bool IsTinnitus,
    bool IsStreamingEqualizerAvailable);
