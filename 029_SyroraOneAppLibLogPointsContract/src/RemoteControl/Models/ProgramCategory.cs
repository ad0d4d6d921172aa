namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

/// <summary>
/// Represents constant values, which indicates category of the program.
/// </summary>
/// <remarks>
/// Changing the name of enum constants can cause failure in other apps.
/// </remarks>
public enum ProgramCategory
{
    /// <summary>
    /// Passed with streaming equaliser changes to tell which program type was tuned.
    /// </summary>
    General,
    TelevisionStreamer,
    GenericStreamer,
}
