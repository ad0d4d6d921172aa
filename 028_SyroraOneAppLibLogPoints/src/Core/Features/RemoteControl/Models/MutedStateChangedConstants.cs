/*
 * String constants for muted-state logpoints: boolean text, the volume type names listed for
 * BasicSoundToolUsageEvent, and a null-program message.
 */
namespace Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteControl.Models;

internal static class MutedStateChangedConstants
{
    public const string OneHi = "OneHi";
    public const string True = "True";
    public const string False = "False";
    public const string Surroundings = "Surroundings";
    public const string Streaming = "Streaming";
    public const string TinnitusMasker = "TinnitusMasker";
    public const string ProgramIdNullExceptionMessage = "ProgramId is null";
}
