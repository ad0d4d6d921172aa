namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Consent.Models;

/// <summary>
/// Represents constant values, which indicates consent status.
/// </summary>
/// <remarks>
/// Changing the name of enum constants can cause failure in other apps.
/// </remarks>
public enum ConsentStatus
{
    /// <summary>
    /// Unknown and None are separate members and carry different values when logged.
    /// </summary>
    Unknown,
    Granted,
    Rejected,
    Withdrawn,
    None,
}
