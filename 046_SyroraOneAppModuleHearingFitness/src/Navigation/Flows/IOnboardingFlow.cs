/*
 * Onboarding navigation with a conditional start that, unlike IDailyGoalFlow, requires a
 * completion handler; from onboarding the user can go back or continue to the daily goal.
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

public interface IOnboardingFlow
{
    Task StartIfNeededAsync(CompletionHandler completionHandler);
    Task GoBackAsync();
    Task GoToDailyGoalAsync();
}
