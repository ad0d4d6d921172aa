namespace Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.Models;

/// <summary>
/// Enum of marketing consent flow go next variants (toggle).
/// </summary>
public enum GoNextVariant
{
    /// <summary>
    /// Use for grant consent.
    /// </summary>
    Grant = 0,

    /// <summary>
    /// Use for reject consent.
    /// </summary>
    Reject = 1,

    /// <summary>
    /// Use for going forward to the marketing consent update.
    /// </summary>
    Done = 2
}
