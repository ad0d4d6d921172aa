/*
 * Coachmark request for the first onboarding window, with commands to close, skip or start
 * onboarding.
 */
namespace Galmeria.Phoenix.CommonUI;

public class InitialWindowCoachmarkRequest : ICoachmarkRequest
{
	public ICoachmarkRequestData Data{ get; set; }
	public IUICommand CloseCoachmarkCommand { get; set; }

	public IUICommand SkipOnboardingCommand { get; set; }

	public IUICommand StartOnboardingCommand { get; set; }

}
