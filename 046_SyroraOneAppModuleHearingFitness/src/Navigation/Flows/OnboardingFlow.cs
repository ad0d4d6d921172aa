/*
 * Shows onboarding on the first hearing-fitness entry and then passes control to the caller's
 * completion handler. StartIfNeededAsync reads the stored onboarding state and either completes at
 * once or opens the onboarding page. Onboarding continues into the daily-goal flow. When that flow
 * completes, it runs FinishFlow, which saves the shown flag, removes the onboarding pages and
 * calls the stored handler.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Models;
using Syrora.OneApp.Module.HearingFitness.Core.Onboarding;
using Syrora.OneApp.Module.Contracts.HearingFitness;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;

public class OnboardingFlow : IOnboardingFlow
{
    private static readonly NavigationTag _tag = new("OnboardingFlow");
    private readonly INavigationService _navigationService;
    private readonly IDailyGoalFlow _dailyGoalFlow;
    private readonly IRepository<OnboardingState> _onboardingStateRepository;
    private CompletionHandler? _completionHandler;
    private readonly IPerformanceMeasurementService _performanceMeasurementService;

    public OnboardingFlow(INavigationService navigationService,
        IDailyGoalFlow dailyGoalFlow,
        IRepository<OnboardingState> onboardingStateRepository,
        IPerformanceMeasurementService performanceMeasurementService)
    {
        _navigationService = navigationService;
        _dailyGoalFlow = dailyGoalFlow;
        _onboardingStateRepository = onboardingStateRepository;
        _performanceMeasurementService = performanceMeasurementService;
    }

    public async Task StartIfNeededAsync(CompletionHandler completionHandler)
    {
        _completionHandler = completionHandler;
        var onboardingState = await _onboardingStateRepository.GetAsync(OnboardingState.Id);
        // A missing record counts as not shown, so a first run with no stored state opens
        // onboarding.
        if (onboardingState?.IsOnboardingShown == true)
        {
            await completionHandler.InvokeSuccessHandler();
        }
        else
        {
            InvalidateHearingFitnessLogpoint();
            await _navigationService.NavigateToAsync<OnboardingViewModel>(_tag);
        }
    }

    public Task GoBackAsync()
    {
        return _navigationService.GoBackAsync(_tag);
    }

    public Task GoToDailyGoalAsync()
    {
        // DailyGoalFlow.FinishAsync calls this handler before removing its own pages, so
        // FinishFlow runs while the daily-goal pages are still present.
        return _dailyGoalFlow.StartAsync(new CompletionHandler(FinishFlow));
    }

    private async Task FinishFlow()
    {
        // Saving first means a later StartIfNeededAsync skips onboarding even if the steps below
        // throw.
        await _onboardingStateRepository.PutAsync(new OnboardingState(true));
        
        await _navigationService.RemovePagesAsync(_tag);
        
        await _completionHandler.InvokeSuccessHandler();
    }

    private void InvalidateHearingFitnessLogpoint()
    {
        // The ?. skips Dispose when ContinueMeasurement returns null.
        _performanceMeasurementService
            .ContinueMeasurement("UX.HearingFitness", HearingFitnessLogpointsConstants.OperationId)
            ?.Dispose();
    }
}
