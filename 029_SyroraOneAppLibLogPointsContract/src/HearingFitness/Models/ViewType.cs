namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingFitness.Models;

/// <summary>
/// Represents constant values, which indicates type of the shown data.
/// </summary>
/// <remarks>
/// Changing the name of enum constants can cause failure in other apps.
/// </remarks>
public enum ViewType
{
    /// <summary>
    /// Periods for displayed data; the file's own note warns against renaming members.
    /// </summary>
    Day,
    Week,
    Month,
}
