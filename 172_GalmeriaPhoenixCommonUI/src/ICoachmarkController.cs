/*
 * Contract for the coachmark module: show or remove coachmarks and start onboarding at the
 * initial, scroll-through or callout step.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI;

public interface ICoachmarkController : IPhoenixModule
{
	ShowCoachmarkOutcome Show(string coachmarkId, ICoachmarkRequest coachmarkRequest);
	void RemoveCoachmarks();
	void ShowInitialCoachmark();
	void ShowScrollThroughOnboarding();
	void ShowCoachmarkCallouts(string applicationState, int numberOfSteps);
}
