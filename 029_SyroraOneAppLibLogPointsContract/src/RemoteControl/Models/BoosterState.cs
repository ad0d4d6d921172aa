namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

/// <summary>
/// Represents constant values, which indicates booster state.
/// </summary>
/// <remarks>
/// Changing the name of enum constants can cause failure in other apps.
/// </remarks>
public enum BoosterState
{
    /// <summary>
    /// Renaming members may break apps that consume the logged names.
    /// </summary>
    Enabled,
    Disabled,
}
