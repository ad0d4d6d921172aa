/*
 * Navigates among the wearing-time screens under its own tag. It opens the wearing-time page with
 * the given date range, the learn-more page and a date picker, each with a single navigation call,
 * and it can hand off to the daily-goal flow.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.HearingFitness.Core.Dashboard;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Models;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.DatePicker;
using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;

internal sealed class WearingTimeFlow : IWearingTimeFlow
{
    private INavigationService _navigationService;
    private IDailyGoalFlow _dailyGoalFlow;
    private readonly NavigationTag _tag;

    public WearingTimeFlow(INavigationService navigationService, IDailyGoalFlow dailyGoalFlow)
    {
        _navigationService = navigationService;
        _dailyGoalFlow = dailyGoalFlow;
        _tag = new NavigationTag("WearingTimeFlow");
    }

    public Task StartAsync(WearTimeInitializationParameter wearTimeInitializationParameter)
    {
        return _navigationService.NavigateToAsync<
            WearingTimeViewModel,
            WearTimeInitializationParameter>(_tag, wearTimeInitializationParameter);
    }

    /// <summary>
    /// Starts the daily-goal flow without a completion handler, so finishing it only removes the
    /// daily-goal pages.
    /// </summary>
    public Task GoToDailyGoal() => _dailyGoalFlow.StartAsync();

    public Task GoToLearnMore()
    {
        // Passes GoBackAsync as the page's return action, so it steps back under this flow's tag.
        return _navigationService.NavigateToAsync<HearingFitnessLearnMoreViewModel, Func<Task>>(_tag, GoBackAsync);
    }

    public Task GoToDatePicker(DatePickerParameter parameter)
    {
        return _navigationService.NavigateToAsync<DatePickerViewModel, DatePickerParameter>(_tag, parameter);
    }

    public Task GoBackAsync()
    {
        return _navigationService.GoBackAsync(_tag);
    }
}
