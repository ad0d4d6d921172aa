namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// How likely the settings are to cause feedback.
/// </summary>
public enum FeedbackRisk
{
    HasRis,
    HasUncertai,
    High,
    Low,
    Medium,
    Moderate,
    None,
}
