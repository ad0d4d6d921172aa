/*
 * Tests of the hearing fitness module composed into the app host, each on its own host: wear time
 * computed from stored counters, the stored daily goal, the onboarding and dashboard flows, the
 * features tracker with a paired aid or with no session, the progress summary consent, and the
 * daily goal picker. The navigation tests resolve a process-wide view-to-view-model map by
 * reflection and remove this module's entries in `finally`, so later tests in the same process do
 * not resolve these pages in their containers. Tests that touch the database call `StartServices`
 * before resolving repositories, because the storage start service opens it.
 */
using System.Collections.Concurrent;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using DryIoc;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Models;
using Syrora.OneApp.Module.HearingFitness.Core.Onboarding;
using Syrora.OneApp.Module.HearingFitness.UI;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Module.HearingFitness.Core;
using Syrora.OneApp.Module.HearingFitness.Core.DailyGoal;
using Syrora.OneApp.Module.HearingFitness.Core.Features;
using Syrora.OneApp.Module.HearingFitness.Core.Dashboard;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics;
using Syrora.OneApp.Module.HearingFitness.Core.Models;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications.Consents;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using System.Reactive.Linq;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

namespace OneApp.Modules.Tests;

public sealed class HearingFitnessJobTests
{
    [Fact(Timeout = 30000)]
    public async Task WearTimeComesFromTheStoredCountersAndTheDailyGoalIsKept()
    {
        using var host = new AppHost();
        // The database opens when the storage start service runs.
        host.StartServices();
        HearingFitnessCoreComposition.Configure(host.Container);
        // A fixed midnight UTC day, so the counters at 7:00 and 12:00 and the one-day query range
        // all fall inside it.
        var day = new DateTimeOffset(2026, 3, 10, 0, 0, 0, TimeSpan.Zero);
        // The instruments' support as the features tracker keeps it, and two session counters of the left aid:
        // 5 hours worn between the two reads.
        await host.Resolve<IRepository<HearingFitnessSupportedFeatures>>().PutAsync(new HearingFitnessSupportedFeatures(true, "SN-L", null));
        var counters = host.Resolve<ICounterRepository>();
        await counters.InsertAsync(SessionCounter(1, TimeSpan.Zero, day.AddHours(7)));
        await counters.InsertAsync(SessionCounter(2, TimeSpan.FromHours(5), day.AddHours(12)));

        // Queries the single day from midnight to the next midnight; the expected result is the
        // on-time difference between the two counters (5 h − 0 h = 5 h).
        var wearTime = await host.Resolve<IWearTimeQuery>().QueryTimeAsync([new Range<DateTimeOffset>(day, day.AddDays(1))]);

        var hours = Assert.IsAssignableFrom<Result<UnsignedDouble>>(Assert.Single(wearTime).Time);
        // A precision of 1 rounds both values to one decimal place before comparing them.
        Assert.Equal(5, (double)hours.Value, 1);

        var goals = host.Resolve<IWearTimeDailyGoalManager>();
        await goals.SetGoalAsync(8D.AsUnsignedSaturating());
        // The goal is queried for the local date at run time, not for the fixed `day` used by the
        // counters above.
        var today = DateTime.Today;
        var goal = Assert.Single(await goals.QueryGoalsAsync([today]));
        Assert.Equal(8, (double)goal.Hours, 1);
    }

    [Fact]
    public async Task SkipOnTheOnboardingStoriesLeadsToTheDailyGoalWhoseChoiceEndsTheOnboarding()
    {
        using var host = new AppHost();
        _ = new HearingAidsOnThePhone(host);
        HearingFitnessComposition.Configure(host.Container);
        host.StartServices();
        var mappings = (ConcurrentDictionary<Type, Type>)typeof(RegistratorViewExtensions)
            .GetField("ViewViewModelMappings", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        try
        {
            var ended = new TaskCompletionSource();
            // `ended` completes when the onboarding flow calls its completion handler, which only
            // happens once the flow ends.
            await host.Resolve<IOnboardingFlow>().StartIfNeededAsync(new CompletionHandler(() => Task.FromResult(ended.TrySetResult())));

            await Run(Assert.IsType<OnboardingViewModel>(host.CurrentViewModel).SkipCommand);
            var dailyGoal = Assert.IsType<DailyGoalViewModel>(host.CurrentViewModel);
            // Polls for up to 100 × 50 ms = 5 s while the page loads its selected goal.
            for (var wait = 0; wait < 100 && dailyGoal.SelectedDailyGoal == null; wait++)
                await Task.Delay(50);
            // No goal is stored yet, so the page offers the default of six hours.
            Assert.Equal(6, (double)dailyGoal.SelectedDailyGoal!.Value);
            await Run(dailyGoal.SetDailyGoalCommand);
            await ended.Task.WaitAsync(TimeSpan.FromSeconds(10));

            // A missing onboarding state yields null here, which fails the assertion just as
            // `false` would.
            Assert.True((await host.Resolve<IRepository<OnboardingState>>().GetAsync(OnboardingState.Id))?.IsOnboardingShown);
        }
        finally
        {
            // The page map is process-wide: the other composition tests must not meet these pages in their containers.
            foreach (var viewModel in mappings.Where(m => m.Value.Assembly == typeof(HearingFitnessComposition).Assembly).Select(m => m.Key).ToList())
                mappings.TryRemove(viewModel, out _);
        }
    }

    /// <summary>The dashboard's wearing-time row opens the wearing time; back on the dashboard ends the flow.</summary>
    [Fact]
    public async Task DashboardOpensTheWearingTimeAndItsBackButtonEndsTheFlow()
    {
        using var host = new AppHost();
        _ = new HearingAidsOnThePhone(host);
        HearingFitnessComposition.Configure(host.Container);
        host.StartServices();
        var mappings = (ConcurrentDictionary<Type, Type>)typeof(RegistratorViewExtensions)
            .GetField("ViewViewModelMappings", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        try
        {
            await host.Resolve<IHearingFitnessFlow>().StartAsync();
            var dashboard = Assert.IsType<HearingFitnessViewModel>(host.CurrentViewModel);

            await Run(dashboard.GoToWearingTimeCommand);
            var wearingTime = Assert.IsType<WearingTimeViewModel>(host.CurrentViewModel);
            await Run(wearingTime.GoBackCommand);
            // Going back must return to the dashboard instance that already exists, not to a new
            // one.
            Assert.Same(dashboard, host.CurrentViewModel);
            await Run(dashboard.GoBackCommand);

            Assert.Null(host.CurrentViewModel);
        }
        finally
        {
            foreach (var viewModel in mappings.Where(m => m.Value.Assembly == typeof(HearingFitnessComposition).Assembly).Select(m => m.Key).ToList())
                mappings.TryRemove(viewModel, out _);
        }
    }

    /// <summary>The features tracker evaluates the paired aid's session: the support it keeps names the aid's serial number.</summary>
    [Fact(Timeout = 60000)]
    public async Task FeaturesTrackerEvaluatesThePairedAidsSession()
    {
        using var host = new AppHost();
        var aids = new HearingAidsOnThePhone(host);
        HearingFitnessComposition.Configure(host.Container);
        host.StartServices();
        var mappings = (ConcurrentDictionary<Type, Type>)typeof(RegistratorViewExtensions)
            .GetField("ViewViewModelMappings", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        try
        {
            // The task subscribes before pairing starts, so a publication made while pairing is
            // awaited is still caught; it completes on the first support whose left serial number
            // is set.
            var evaluated = host.Resolve<IHearingFitnessFeaturesTracker>().FirstAsync(f => f.LeftSerialNumber != null).ToTask();
            await aids.PairAndActivateAsync();

            var features = await evaluated.WaitAsync(TimeSpan.FromSeconds(20));
            var session = host.Resolve<Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ISessionStateTracker>().CurrentState;
            Assert.Equal(session.SelectedHearingInstruments.Left!.IdentificationData.SerialNumber, features.LeftSerialNumber);
        }
        finally
        {
            foreach (var viewModel in mappings.Where(m => m.Value.Assembly == typeof(HearingFitnessComposition).Assembly).Select(m => m.Key).ToList())
                mappings.TryRemove(viewModel, out _);
        }
    }

    /// <summary>Without a session and with no support stored yet, the features tracker publishes no wear time support.</summary>
    [Fact(Timeout = 30000)]
    public async Task FeaturesTrackerWithoutSessionOrStoredSupportPublishesNoWearTime()
    {
        using var host = new AppHost();
        host.StartServices();
        HearingFitnessCoreComposition.Configure(host.Container);
        // Replaces the session tracker after the core composition and before the features tracker
        // is resolved, so the features tracker is built over the stub with no session.
        host.Container.RegisterInstance<Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ISessionStateTracker>(new NoSession(), IfAlreadyRegistered.Replace);
        var tracker = host.Resolve<IHearingFitnessFeaturesTracker>();
        // Subscribes before `Start` so the first publication is not missed.
        var published = tracker.FirstAsync().ToTask();

        ((Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices.IAppStartService)tracker).Start();

        Assert.False((await published.WaitAsync(TimeSpan.FromSeconds(10))).IsWearingTimeSupported);
        // The query for an unknown serial number must complete without throwing; its result is not
        // checked.
        await host.Resolve<ICounterRepository>().GetLastCounterFor("none", SamplingType.Daily);
    }

    /// <summary>
    /// The progress summary toggle grants its consent on its first construction; a withdrawal stays when it is made again.
    /// </summary>
    [Fact(Timeout = 30000)]
    public async Task ProgressSummaryConsentIsGrantedOnceAndAWithdrawalStays()
    {
        using var host = new AppHost();
        host.StartServices();
        HearingFitnessCoreComposition.Configure(host.Container);
        // Resolves every registered toggle consent and expects exactly one progress summary toggle
        // among them; `Single` throws on none or several.
        HfProgressSummaryToggleConsent Toggle() => host.Container.ResolveMany<IToggleConsent>().OfType<HfProgressSummaryToggleConsent>().Single();

        var toggle = Toggle();
        // Polls for up to 5 s, because the grant made on construction lands asynchronously.
        for (var wait = 0; wait < 100 && await toggle.IsGrantedAsync() != true; wait++)
            await Task.Delay(50);
        Assert.True(await toggle.IsGrantedAsync());
        await toggle.StartWithdrawFlowAsync();

        var again = Toggle();
        // Gives any grant made while `again` is constructed 500 ms to land before checking that
        // the withdrawal still holds.
        await Task.Delay(500);
        Assert.False(await again.IsGrantedAsync());
    }

    /// <summary>The daily goal picker given fewer hours than before shows and selects among only the new hours' points.</summary>
    [Fact]
    public void DailyGoalPickerGivenFewerItemsKeepsOnlyTheirPoints()
    {
        using var host = new AppHost();
        // The picker is a MAUI view, so it is built and changed on the main thread.
        var (before, after) = AppHost.OnMainThread(() =>
        {
            var picker = new Syrora.OneApp.Module.HearingFitness.UI.DailyGoal.RoundedPicker.RoundedPicker
            {
                Items = new[] { 4D, 6, 8, 10, 12 }.Select(h => new RoundedPickerItem(h.AsUnsignedSaturating())).ToList()
            };
            var withFive = picker.Children.Count;
            picker.Items = new[] { 4D, 6, 8 }.Select(h => new RoundedPickerItem(h.AsUnsignedSaturating())).ToList();
            // Going from five items to three removes two hours, so with a point and a label per
            // hour, 2 × 2 = 4 children.
            return (withFive, picker.Children.Count);
        });

        // A point and a label for each hour.
        Assert.Equal(before - 4, after);
    }

    /// <summary>
    /// Runs a command to completion; the cast throws if the command is not a
    /// `ReactiveCommand&lt;Unit, Unit&gt;`.
    /// </summary>
    private static Task Run(System.Windows.Input.ICommand command) =>
        ((ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit>)command).Execute().ToTask();

    /// <summary>
    /// Builds a session counter with the same serial number as the stored support, `sessionEnd` as
    /// its time, and the given on-time; every other measure is zero, null or false.
    /// </summary>
    private static Counter SessionCounter(long sessionId, TimeSpan onTime, DateTimeOffset sessionEnd) => new(
        Guid.NewGuid(), "SN-L", sessionEnd, SamplingType.Session, sessionId, TimeSpan.Zero, TimeSpan.Zero, 0, onTime,
        TimeSpan.Zero, null, null, null, null, null, null, null, null, null, null, onTime, null, sessionEnd, null,
        TimeSpan.Zero, TimeSpan.Zero, null, false, false);

    /// <summary>The session state tracker before any session: its state is null.</summary>
    private sealed class NoSession : Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ISessionStateTracker
    {
        /// <summary>
        /// Null stands for "no session yet" to the code under test.
        /// </summary>
        public Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ISessionState CurrentState => null!;

        /// <summary>
        /// Each subscriber receives one null state and then nothing more, and the stream never
        /// completes, just as it would for a session that never starts.
        /// </summary>
        public IDisposable Subscribe(IObserver<Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ISessionState> observer) =>
            Observable.Return<Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ISessionState>(null!).Concat(Observable.Never<Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ISessionState>()).Subscribe(observer);
    }
}
