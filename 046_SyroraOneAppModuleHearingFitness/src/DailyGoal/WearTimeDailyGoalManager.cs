/*
 * Keeps a user's daily wear-time goal history, serves the goal in effect for any requested day,
 * and publishes the current goal as a stream. Start loads all stored goal changes into an
 * in-memory cache sorted by day, then looks up the goal for now and pushes it to the stream. Reads
 * and writes of the cache run through the async queue, so they do not interleave. Setting a goal
 * rewrites today's entry, saves the whole cache and then emits the new hours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Lib.InternalFramework.Synchronization;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Goals;
using System.Threading.Tasks;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DryIoc.ImTools;

namespace Syrora.OneApp.Module.HearingFitness.Core.DailyGoal
{
    public sealed class WearTimeDailyGoalManager : IWearTimeDailyGoalManager, IAppStartService, IDisposable
    {
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly ISubject<UnsignedDouble> _currentDailyGoalChangeTrigger = new Subject<UnsignedDouble>();
        private readonly IWearTimeDailyGoalsRepository _goalRepository;
        private readonly IAsyncQueue _queue;
        /// <summary>
        /// Kept sorted by Day ascending, which the lookups in QueryGoals rely on.
        /// </summary>
        private List<WearTimeDailyGoalChange> _goalCache = new List<WearTimeDailyGoalChange>();

        public WearTimeDailyGoalManager(IDateTimeProvider dateTimeProvider, IWearTimeDailyGoalsRepository goalRepository, IAsyncQueue queue)
        {
            _dateTimeProvider = dateTimeProvider;
            _goalRepository = goalRepository;
            _queue = queue;

            // Replay(1) hands late subscribers the latest goal, and AutoConnect connects on the
            // first subscription; nothing is emitted until a goal is known.
            CurrentDailyGoalStream = _currentDailyGoalChangeTrigger
                .Replay(1)
                .AutoConnect();
        }

        public void Start()
        {
            InitializeCache();
        }

        public void Dispose()
        {
            _queue.Dispose();
        }

        public async Task<IEnumerable<IWearTimeDailyGoal>> QueryGoalsAsync(IEnumerable<DateTime> dates)
        {
            var goals = await _queue.ExecuteAsync(() =>
                Task.FromResult(QueryGoals()));

            return goals;

            IEnumerable<IWearTimeDailyGoal> QueryGoals() =>
                from day in dates
                let bestMatch = _goalCache.LastOrDefault(goal => day >= goal.Day) ?? _goalCache.Find(goal => day <= goal.Day)
                let goal = bestMatch ?? new WearTimeDailyGoalChange(UnsignedDouble.Zero, day)
                let dayGoal = (day, goal)
                select (
                    dayGoal.goal is null
                        ? new DefinedGoal(UnsignedDouble.Zero, dayGoal.day)
                        : new DefinedGoal(dayGoal.goal.GoalHours, dayGoal.day)
                );
        }

        public IObservable<UnsignedDouble> CurrentDailyGoalStream { get; }

        private async Task InitializeCurrentDailyGoalAsync()
        {
            var now = _dateTimeProvider.GetCurrentUtc();
            var currentGoalResponse = await QueryGoalsAsync(new[] { now });
            var currentGoal = currentGoalResponse.SingleOrDefault();

            // Emits only when a goal came back.
            if (currentGoal is DefinedGoal definedGoal)
            {
                _currentDailyGoalChangeTrigger.OnNext(definedGoal.Hours);
            }
        }

        public Task SetGoalAsync(UnsignedDouble hours)
        {
            return _queue.ExecuteAsync(() =>
            {
                var day = _dateTimeProvider.GetCurrent().Date;
                // Dropping today's and any later entries before appending today keeps the cache
                // sorted and leaves one entry for today.
                _goalCache.RemoveAll(x => x.Day >= day);
                _goalCache.Add(new WearTimeDailyGoalChange(hours, day));
                return _goalRepository.SetAllAsync(_goalCache);
            }).Do(_ => _currentDailyGoalChangeTrigger.OnNext(hours));
        }

        /// <summary>
        /// Fire-and-forget: Start returns before loading finishes, and the stream stays silent
        /// until then.
        /// </summary>
        private void InitializeCache() =>
            Observable.FromAsync(_goalRepository.GetAllAsync)
                .Select(v => v.OrderBy(x => x.Day).ToList())
                .Do(value => _goalCache = value)
                .SelectMany(_ => Observable.FromAsync(InitializeCurrentDailyGoalAsync))
                .Subscribe();
    }
}
