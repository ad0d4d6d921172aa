namespace Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;

/// <summary>
/// Known values for the state of a feedback risk.
///
/// The risk can be in any string format, and of any level of granularity (from simply risk/no risk up to a exact
/// probability number), but these are the most common cases.
/// </summary>
public static class FeedbackRiskState
{
    /// <summary>
    /// There is risk of acoustic feedback.
    /// </summary>
    public const string Risk = nameof(Risk);

    /// <summary>
    /// There is no risk of acoustic feedback.
    /// </summary>
    public const string NoRisk = nameof(NoRisk);

    /// <summary>
    /// Whether acoustic feedback is possible is unknown. For example when the acoustic feedback manager is stopped, or
    /// not measuring.
    /// </summary>
    public const string Uncertain = nameof(Uncertain);
}
