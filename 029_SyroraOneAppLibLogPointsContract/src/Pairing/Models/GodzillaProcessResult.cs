namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Pairing.Models;

/// <summary>
/// Represents constant values, which indicates process result.
/// </summary>
/// <remarks>
/// Changing the name of enum constants can cause failure in other apps.
/// </remarks>
public enum GodzillaProcessResult
{
    /// <summary>
    /// Two outcomes only; there is no None member, unlike GodzillaHiStatus.
    /// </summary>
    Success,
    Failed,
}
