namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;

/// <summary>
/// Represents constant values, which indicates trigger of tap call control state.
/// </summary>
/// /// <remarks>
/// Changing the name of enum constants can cause failure in other apps.
/// </remarks>
public enum TapCallControlState
{
    /// <summary>
    /// NotSupportedByPhone and None both map to false in ToBool.
    /// </summary>
    NotSupportedByPhone,
    Right,
    Left,
    Both,
    None,
}
