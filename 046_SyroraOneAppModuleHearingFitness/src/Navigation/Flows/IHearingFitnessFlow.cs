/*
 * Entry navigation for the hearing fitness module, with asynchronous steps to start, to open the
 * wearing time, daily goal or learn more screens, and to go back.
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

public interface IHearingFitnessFlow
{
    Task StartAsync();
    Task GoToWearingTimeAsync();
    Task GoToDailyGoalAsync();
    Task GoToLearnMoreAsync();
    Task GoBackAsync();
}
