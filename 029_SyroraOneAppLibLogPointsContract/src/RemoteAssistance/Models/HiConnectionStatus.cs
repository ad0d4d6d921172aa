namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteAssistance.Models;

/// <summary>
/// Represents constant values, which indicates HI connection status based on SLA response.
/// </summary>
/// /// <remarks>
/// Changing the name of enum constants can cause failure in other apps.
/// </remarks>
public enum HiConnectionStatus
{
    /// <summary>
    /// Per the summary, derived from the SLA response.
    /// </summary>
    Connected,
    Failed,
}
