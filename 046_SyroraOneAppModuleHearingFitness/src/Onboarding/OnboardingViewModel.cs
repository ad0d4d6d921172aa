/*
 * Backs the onboarding screens: a two-story sequence walked by StoryIndex, with commands to
 * advance, go back and skip. Advancing raises StoryIndex until the last story, then asks the
 * onboarding flow to go to the daily-goal step. Skip goes there straight away, and going back is
 * left entirely to the flow. Each command is wrapped with WithExecutionBlocker, tied to this view
 * model.
 */
using System.Reactive;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.HearingFitness.Core.Onboarding;

/// <summary>
/// Steps through the introduction stories and then hands over to the daily-goal step; skipping the stories hands over
/// at once.
/// </summary>
public class OnboardingViewModel : OneAppViewModel, IContainBackButton, IContainAlertBar
{
    private readonly IOnboardingFlow _onboardingFlow;

    public IEnumerable<OnboardingStory> Stories { get; } = new[]
    {
        OnboardingStory.HearingHealth,
        OnboardingStory.WearTime
    };

    public OnboardingViewModel(IOnboardingFlow onboardingFlow,
        IAlertBarViewModelBuilder alertBarViewModelBuilder)
    {
        _onboardingFlow = onboardingFlow;
        ShowDailyGoalOrGoToNextStoryCommand =
            ReactiveCommand.CreateFromTask(ShowDailyGoalOrGoToNextStoryAsync).WithExecutionBlocker(this);
        GoBackCommand = ReactiveCommand.CreateFromTask(onboardingFlow.GoBackAsync).WithExecutionBlocker(this);
        SkipCommand = ReactiveCommand.CreateFromTask(onboardingFlow.GoToDailyGoalAsync).WithExecutionBlocker(this);
        AlertBarViewModel = alertBarViewModelBuilder.Build();
    }

    public ICommand ShowDailyGoalOrGoToNextStoryCommand { get; }

    public ICommand GoBackCommand { get; }

    public ICommand SkipCommand { get; }

    public IAlertBarViewModel AlertBarViewModel { get; }

    [Reactive]
    public int StoryIndex { get; set; }

    private async Task ShowDailyGoalOrGoToNextStoryAsync()
    {
        // With two stories the last index is 1, so the first tap moves to index 1 and the second
        // tap opens the daily goal.
        if (StoryIndex == Stories.Count() - 1)
        {
            await _onboardingFlow.GoToDailyGoalAsync();
        }
        else
        {
            StoryIndex++;
        }
    }
}
