#region

#endregion

namespace Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;

/// <summary>
/// Shared string constants for this namespace.
/// </summary>
internal static class Constants
{
	internal const string ServiceWrapperTag = "ServiceWrapper";
}

/// <summary>
/// The risk indications the feedback path analyzer reports, as the measurement names them
/// (the values of <see cref="FeedbackRiskState"/>).
/// </summary>
internal static class RiskIndications
{
	internal const string Risk = FeedbackRiskState.Risk;

	internal const string NoRisk = FeedbackRiskState.NoRisk;
}

/// <summary>
/// The same risk values, as the communication state names them.
/// </summary>
internal static class FeedbackIndicatorRisk
{
	internal const string Risk = FeedbackRiskState.Risk;

	internal const string NoRisk = FeedbackRiskState.NoRisk;
}
