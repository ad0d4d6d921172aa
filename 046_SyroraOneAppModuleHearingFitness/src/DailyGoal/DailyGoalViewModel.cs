/*
 * Lets the user choose a daily wear-time goal in hours from a fixed list. On construction it
 * queries the goals stored for the current date off the UI thread. It keeps the first defined
 * positive goal and preselects the nearest picker entry, or the entry nearest 6 hours when there
 * is no such goal. Saving stores the selection, logs the old and new values, finishes the flow and
 * then records the user activity. The load query writes the loaded goal and logging reads it, so a
 * save made before the query completes logs whatever value it holds at that moment.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
// using Syrora.OneApp.Lib.InternalFramework.Extensions;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
// using Syrora.OneApp.Lib.InternalFramework.Validation;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingFitness;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Module.HearingFitness.Core.Models;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;
using Syrora.OneApp.Module.HearingFitness.Core.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.HearingFitness.Core.DailyGoal
{
    public class DailyGoalViewModel : OneAppViewModel, IContainBackButton, IContainAlertBar
    {
        private readonly IHearingFitnessEventLogger _eventLogger;

        /// <summary>
        /// The choices run from 2 to 16 hours in steps of 2. Their order matters because
        /// LoadDailyGoal breaks distance ties in favour of the earlier entry.
        /// </summary>
        public RoundedPickerItem[] PickerItems { get; } = new []
        {
            new RoundedPickerItem(2d.AsUnsignedChecked()),
            new RoundedPickerItem(4d.AsUnsignedChecked()),
            new RoundedPickerItem(6d.AsUnsignedChecked()),
            new RoundedPickerItem(8d.AsUnsignedChecked()),
            new RoundedPickerItem(10d.AsUnsignedChecked()),
            new RoundedPickerItem(12d.AsUnsignedChecked()),
            new RoundedPickerItem(14d.AsUnsignedChecked()),
            new RoundedPickerItem(16d.AsUnsignedChecked())
        };

        /// <summary>
        /// Fallback used when no positive defined goal is found. It matches a picker entry exactly.
        /// </summary>
        private const double DefaultDailyGoalValue = 6;

        private readonly IDailyGoalFlow _dailyGoalFlow;
        private readonly IWearTimeDailyGoalManager _dailyGoalManager;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly IHearingFitnessUserActivityTracker _hearingFitnessUserActivityTracker;

        /// <summary>
        /// Goal found on load, passed to the event logger as the previous value. It stays unset
        /// until the query delivers a result.
        /// </summary>
        private UnsignedDouble _loadedGoal;

        public DailyGoalViewModel(IDailyGoalFlow dailyGoalFlow, 
                                  IWearTimeDailyGoalManager dailyGoalManager,
                                  IDateTimeProvider dateTimeProvider,
                                  IHearingFitnessUserActivityTracker hearingFitnessUserActivityTracker,
                                  IAlertBarViewModelBuilder alertBarViewModelBuilder,
                                  IHearingFitnessEventLogger eventLogger)
        {
            _dailyGoalFlow = dailyGoalFlow;
            _dailyGoalManager = dailyGoalManager;
            _dateTimeProvider = dateTimeProvider;
            _hearingFitnessUserActivityTracker = hearingFitnessUserActivityTracker;
            _eventLogger = eventLogger;
            GoBackCommand = ReactiveCommand.CreateFromTask(dailyGoalFlow.GoBackAsync).WithExecutionBlocker(this);
            SetDailyGoalCommand = ReactiveCommand.CreateFromTask(SetDailyGoalAsync).WithExecutionBlocker(this);
            LearnMoreCommand = ReactiveCommand.CreateFromTask(dailyGoalFlow.GoToLearnMoreAsync).WithExecutionBlocker(this);
            // Starts the asynchronous load. The selection is set later on the main thread, so
            // SelectedDailyGoal can still be null when the view first binds.
            LoadDailyGoal();

            AlertBarViewModel = alertBarViewModelBuilder.Build();
        }

        public ICommand GoBackCommand { get; }
        public ICommand LearnMoreCommand { get; }
        public ICommand SetDailyGoalCommand { get; }

        public Lib.UI.Core.ViewModels.AlertBar.IAlertBarViewModel AlertBarViewModel { get; }

        [Reactive]
        public RoundedPickerItem? SelectedDailyGoal { get; set; }

        private void LoadDailyGoal()
        {
            // Goals that are not DefinedGoal, or that have zero hours, are skipped. OrderBy is
            // stable, so on a tie the smaller entry wins: a stored 5 selects 4, a stored 7 selects
            // 6, and 20 selects 16.
            Observable.Return(new[] {_dateTimeProvider.GetCurrent()})
                      .ObserveOn(RxApp.TaskpoolScheduler)
                      .SelectAsync(_dailyGoalManager.QueryGoalsAsync)
                      .Do(x => _loadedGoal = x.OfType<DefinedGoal>().FirstOrDefault(g => (double)g.Hours > 0)?.Hours)
                      .Select(x => x.OfType<DefinedGoal>().FirstOrDefault(g => (double)g.Hours > 0)?.Hours ?? DefaultDailyGoalValue)
                      .ObserveOn(RxApp.MainThreadScheduler)
                      .Subscribe(value => SelectedDailyGoal = PickerItems.OrderBy(x => Math.Abs(x.Value - value))
                                                                         .First());
        }

        private async Task SetDailyGoalAsync()
        {
            // No selection exists yet, for example before the load has finished, so nothing is
            // saved or logged.
            if (SelectedDailyGoal is null)
            {
                return;
            }

            await _dailyGoalManager.SetGoalAsync(SelectedDailyGoal.Value);

            _eventLogger.LogWearTimeGoalEvent(_loadedGoal, SelectedDailyGoal.Value);
            
            // Runs only after the goal is saved and logged. Activity tracking comes after
            // navigation, so an exception from FinishAsync skips the tracking call.
            await _dailyGoalFlow.FinishAsync().ConfigureAwait(false);
            await _hearingFitnessUserActivityTracker.DailyGoalSet().ConfigureAwait(false);
        }
    }
}
