/*
 * Onboarding page whose constructor hands its view model to the base page, then builds its
 * XAML-declared controls.
 */
using Syrora.OneApp.Module.HearingFitness.Core.Onboarding;

namespace Syrora.OneApp.Module.HearingFitness.UI.Onboarding;

public partial class OnboardingPage
{
    public OnboardingPage(OnboardingViewModel onboardingViewModel) : base(onboardingViewModel)
    {
        InitializeComponent();
    }
}
