/*
 * Contract for building indicator parameters for one fitting session side.
 */
namespace Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;

internal interface IIndicatorExecutionParameters
{
	IndicatorParameters GetParameters(string fittingSessionId, StrictSide strictSide);
}
