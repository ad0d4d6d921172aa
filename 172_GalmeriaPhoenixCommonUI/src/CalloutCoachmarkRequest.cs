/*
 * Coachmark request for one callout in a numbered sequence, with commands to close it or to step
 * to the previous or next callout.
 */
namespace Galmeria.Phoenix.CommonUI;

public class CalloutCoachmarkRequest : ICoachmarkRequest
{
	public int StepNumber { get; set; }

	public int NumberOfSteps { get; set; }

	public ICoachmarkRequestData Data { get; set; }

	public IUICommand CloseCoachmarkCommand { get; set; }

	public IUICommand PreviousCalloutCommand { get; set; }

	public IUICommand NextCalloutCommand { get; set; }

}
