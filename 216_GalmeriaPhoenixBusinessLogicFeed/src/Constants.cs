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
