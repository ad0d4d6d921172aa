/*
 * Carries the four flags that GetFeedbackIndication receives across the service contract.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;

public class IndicatorParameters
{
	public bool IsMuted { get; set; }
	public bool FeedbackShieldOn { get; set; }
	public bool GainLimitOff { get; set; }
	public bool HasFeedbackMeasurement { get; set; }
}
