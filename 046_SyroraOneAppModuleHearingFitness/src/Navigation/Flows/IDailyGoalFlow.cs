/*
 * Daily goal navigation: start with an optional completion handler, open learn more, then finish
 * or go back.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.HearingFitness.Core.DailyGoal;
using Syrora.OneApp.Module.HearingFitness.Core.Dashboard;
using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;

public interface IDailyGoalFlow
{
    Task StartAsync(CompletionHandler? handler = null);
    Task GoToLearnMoreAsync();
    Task FinishAsync();
    Task GoBackAsync();
}
