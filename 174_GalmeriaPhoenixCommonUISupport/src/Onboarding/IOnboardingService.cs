/*
 * Launches an onboarding by id, or those registered for a trigger.
 */
namespace Galmeria.Phoenix.CommonUI.Support.Onboarding
{
  public interface IOnboardingService
  {
    public void LaunchOnboarding(OnboardingId onboardingId);
    public void LaunchOnboardingOnTrigger(OnboardingTrigger onboardingTrigger);
  }
}
