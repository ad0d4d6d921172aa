/*
 * Loads onboarding data by id, or the onboardings bound to a trigger.
 */
namespace Galmeria.Phoenix.CommonUI.Support.Onboarding
{
  public interface IOnboardingDataProvider
  {
    public OnboardingData LoadOnboardingData(OnboardingId onboardingId);
    public IEnumerable<OnboardingData> LoadOnboardingsOnTrigger(OnboardingTrigger onboardingTrigger);
  }
}
