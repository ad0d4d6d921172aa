/*
 * Drives the daily-goal screens under its own navigation tag. StartAsync stores an optional
 * completion handler and opens the goal page. The learn-more page gets GoBackAsync as its way
 * back. FinishAsync runs the stored handler's success delegate and then removes this flow's pages.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.HearingFitness.Core.DailyGoal;
using Syrora.OneApp.Module.HearingFitness.Core.Dashboard;
using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;

internal class DailyGoalFlow : IDailyGoalFlow
{
    private INavigationService _navigationService;
    private readonly NavigationTag _tag;
    private CompletionHandler? _completionHandler;

    public DailyGoalFlow(INavigationService navigationService)
    {
        _navigationService = navigationService;
        _tag = new NavigationTag("DailyGoalFlow");
    }

    public Task StartAsync(CompletionHandler? handler = null)
    {
        // Overwritten on every start; with a null handler, FinishAsync only removes pages.
        _completionHandler = handler;

        return _navigationService.NavigateToAsync<DailyGoalViewModel>(_tag);
    }

    public Task GoToLearnMoreAsync()
    {
        return _navigationService.NavigateToAsync<HearingFitnessLearnMoreViewModel, Func<Task>>(_tag, GoBackAsync);
    }

    public async Task FinishAsync()
    {
        if (_completionHandler != null)
        {
            await _completionHandler.SuccessHandler();
        }

        await _navigationService.RemovePagesAsync(_tag);
    }

    public Task GoBackAsync()
    {
        return _navigationService.GoBackAsync(_tag);
    }
}
