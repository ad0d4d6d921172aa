namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.WatchIntegration.Models;

/// <summary>
/// Represents constant values, which indicates watch operating system.
/// </summary>
/// /// <remarks>
/// Changing the name of enum constants can cause failure in other apps.
/// </remarks>
public enum WatchOperatingSystem
{
    /// <summary>
    /// The only member; adding members extends what can be logged.
    /// </summary>
    WatchOs,
}
