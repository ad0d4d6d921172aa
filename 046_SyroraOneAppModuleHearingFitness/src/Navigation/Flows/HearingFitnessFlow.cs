/*
 * Runs the hearing-fitness dashboard and hands off to the wearing-time and daily-goal flows.
 * Starting the flow starts every registered hearing-fitness service and opens the dashboard, and
 * finishing it stops them all. A private stack of view-model types records the pages opened
 * through NavigateTo. GoBackAsync uses the stack's count to choose between stepping back one page
 * and finishing the whole flow. Pages opened by the wearing-time and daily-goal flows are not
 * pushed onto this stack.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Core.Enums;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.HearingFitness.Core.Dashboard;
using Syrora.OneApp.Module.HearingFitness.Core.Features;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;

internal class HearingFitnessFlow : IHearingFitnessFlow
{
    private IWearingTimeFlow _wearingTimeFlow;
    private IDailyGoalFlow _dailyGoalFlow;
    private INavigationService _navigationService;
    private IAppLogger<HearingFitnessFlow> _logger;
    private IEnumerable<IHearingFitnessService> _hearingFitnessServices;
    private readonly NavigationTag _tag;
    /// <summary>
    /// Holds one entry per page this flow opened itself; only its size matters to GoBackAsync.
    /// </summary>
    private readonly Stack<Type> _navigationStack;

    public HearingFitnessFlow(
        IWearingTimeFlow wearingTimeFlow,
        IDailyGoalFlow dailyGoalFlow,
        INavigationService navigationService,
        IAppLogger<HearingFitnessFlow> logger,
        IEnumerable<IHearingFitnessService> hearingFitnessServices)
    {
        _wearingTimeFlow = wearingTimeFlow;
        _dailyGoalFlow = dailyGoalFlow;
        _navigationService = navigationService;
        _logger = logger;
        _hearingFitnessServices = hearingFitnessServices;

        _tag = new NavigationTag("HearingFitnessFlow");
        _navigationStack = new Stack<Type>();
    }

    public Task StartAsync()
    {
        foreach (var service in _hearingFitnessServices)
        {
            service.Start();
        }

        return NavigateTo<HearingFitnessViewModel>();
    }

    public Task GoToWearingTimeAsync()
    {
        _logger.Information("Started loading Wearing Time screen");

        // Opens wearing time with a weekly range and a period shift of 0.
        var parameter = new WearTimeInitializationParameter(DateRangeType.Week, 0);
        return _wearingTimeFlow.StartAsync(parameter);
    }

    public Task GoToDailyGoalAsync()
    {
        return _dailyGoalFlow.StartAsync();
    }

    public Task GoToLearnMoreAsync()
    {
        return NavigateTo<HearingFitnessLearnMoreViewModel, Func<Task>>(GoBackAsync);
    }

    /// <summary>
    /// Example: after StartAsync the stack holds the dashboard (count 1), and GoToLearnMoreAsync
    /// makes it 2. The first GoBackAsync then pops to 1 and steps back. The next one, at count 1,
    /// finishes the flow.
    /// </summary>
    public Task GoBackAsync()
    {
        if (_navigationStack.Count > 1)
        {
            return GoToPreviousViewModel();
        }

        return FinishFlowAsync();
    }

    private Task FinishFlowAsync()
    {
        _navigationStack.Clear();

        foreach (var service in _hearingFitnessServices)
        {
            service.Stop();
        }

        return _navigationService.GoBackAsync(_tag);
    }

    private Task GoToPreviousViewModel()
    {
        _navigationStack.TryPop(out _);

        return _navigationService.GoBackAsync(_tag);
    }

    private Task NavigateTo<TViewModel>()
    {
        _navigationStack.Push(typeof(TViewModel));

        return _navigationService.NavigateToAsync<TViewModel>(_tag);
    }

    private Task NavigateTo<TViewModel, TParam>(TParam parameter) where TViewModel : INavigationAware<TParam>
    {
        _navigationStack.Push(typeof(TViewModel));

        return _navigationService.NavigateToAsync<TViewModel, TParam>(_tag, parameter);
    }
}
