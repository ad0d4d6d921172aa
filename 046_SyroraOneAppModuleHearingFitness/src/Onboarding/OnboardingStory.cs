/*
 * Two onboarding stories, HearingHealth and WearTime.
 */
namespace Syrora.OneApp.Module.HearingFitness.Core.Onboarding;

public enum OnboardingStory
{
    HearingHealth,
    WearTime
}
