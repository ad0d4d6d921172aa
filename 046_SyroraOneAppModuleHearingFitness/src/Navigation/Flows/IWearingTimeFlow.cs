/*
 * Navigation from the wearing time screen, started with a WearTimeInitializationParameter; it
 * opens daily goal, learn more or the date picker, whose DatePickerParameter carries the selection
 * callback and the close action.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.HearingFitness.Core.Dashboard;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Models;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.DatePicker;
using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;

public interface IWearingTimeFlow
{
    Task StartAsync(WearTimeInitializationParameter wearTimeInitializationParameter);
    Task GoToDailyGoal();
    Task GoToLearnMore();
    Task GoToDatePicker(DatePickerParameter parameter);
    Task GoBackAsync();
}
