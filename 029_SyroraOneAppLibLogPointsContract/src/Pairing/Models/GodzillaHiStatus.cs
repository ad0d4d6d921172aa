namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Pairing.Models;

/// <summary>
/// Represents constant values, which indicates HI status.
/// </summary>
/// /// <remarks>
/// Changing the name of enum constants can cause failure in other apps.
/// </remarks>
public enum GodzillaHiStatus
{
    /// <summary>
    /// None is distinct from Failed and means there is no outcome for that side.
    /// </summary>
    Success,
    Failed,
    None,
}
