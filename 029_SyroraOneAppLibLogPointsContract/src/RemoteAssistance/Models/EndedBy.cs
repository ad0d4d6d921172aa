namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteAssistance.Models;

/// <summary>
/// Represents constant values, which indicates type of the previously ended visit.
/// </summary>
/// /// <remarks>
/// Changing the name of enum constants can cause failure in other apps.
/// </remarks>
public enum EndedBy
{
    /// <summary>
    /// Records which party ended the visit.
    /// </summary>
    HCP,
    EndUser,
}
