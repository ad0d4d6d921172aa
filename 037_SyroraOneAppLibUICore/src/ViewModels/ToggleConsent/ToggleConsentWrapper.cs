/*
 * Exposes one toggle consent as bindable ReactiveUI state. Its consent state feeds IsGranted and
 * ConsentObservedState, and IsEnabled is mirrored directly. UpdateConsentCommand starts a grant or
 * withdraw flow, and the new state returns through the same observables. Restart begins an
 * auto-refresh loop and Stop ends it, with both guarded by one lock. A separate subscription
 * refreshes when IsEnabled turns back on, and Dispose releases every subscription made in the
 * constructor.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Lib.UI.Core.ViewModels.ToggleConsent;

public sealed class ToggleConsentWrapper : ReactiveObject, IDisposable
{
    private readonly TimeSpan _autoRefreshDelay;
    private readonly IScheduler? _scheduler;
    private readonly IDisposable _isGrantedAsPropertyHelper;
    private readonly IDisposable _isEnabledAsPropertyHelper;
    private readonly IDisposable _consentEnabledSubscription;
    private readonly IDisposable _consentObservedStateAsPropertyHelper;
    private readonly IToggleConsentObservable _toggleConsentObservable;
    /// <summary>
    /// Null until Restart is first called and again after Stop; only replaced or cleared while
    /// holding _autoRefreshLocker.
    /// </summary>
    private IDisposable? _consentStateSubscription;

    /// <summary>
    /// Wraps a plain IToggleConsent in ToggleConsentObservable with a one-second auto-refresh delay
    /// and no custom scheduler.
    /// </summary>
    public ToggleConsentWrapper(IToggleConsent toggleConsent, OneAppViewModel? context = null)
        : this(new ToggleConsentObservable<IToggleConsent>(toggleConsent), TimeSpan.FromSeconds(1), context: context)
    {
    }

    private readonly object _autoRefreshLocker = new();

    public ToggleConsentWrapper(IToggleConsentObservable toggleConsentObservable, TimeSpan autoRefreshDelay,
        IScheduler? scheduler = null, OneAppViewModel? context = null)
    {
        _autoRefreshDelay = autoRefreshDelay;
        _scheduler = scheduler;
        _toggleConsentObservable = toggleConsentObservable;
        Context = context;
        UpdateConsentCommand = context is not null
            ? ReactiveCommand.CreateFromTask<bool>(UpdateConsentAsync).WithExecutionBlocker(context)
            : ReactiveCommand.CreateFromTask<bool>(UpdateConsentAsync);

        // Maps Granted to true, NotGranted to false and any other state, including Unknown, to
        // null; the final true defers the subscription until IsGranted is first read.
        _isGrantedAsPropertyHelper = _toggleConsentObservable
            .ConsentState.Select(x => x switch
            {
                ConsentObservedState.Granted => true as bool?,
                ConsentObservedState.NotGranted => false,
                _ => null
            })
            .ToPropertyEx(this, x => x.IsGranted, default(bool?), true);

        _isEnabledAsPropertyHelper = _toggleConsentObservable
            .IsEnabled
            .ToPropertyEx(this, x => x.IsEnabled);

        _consentObservedStateAsPropertyHelper = _toggleConsentObservable
            .ConsentState
            .ToPropertyEx(this, x => x.ConsentObservedState, ConsentObservedState.Unknown);

        // Refreshes only once IsEnabled has emitted false. A sequence of true then true refreshes
        // nothing, while true, false, true refreshes once, on the last value.
        _consentEnabledSubscription = toggleConsentObservable
            .IsEnabled
            .SkipUntil(toggleConsentObservable.IsEnabled.Where(x => !x)) // Kun interesseret i ændringer efter første initialisering
            .Where(x => x)                                 // Følg kun enable-overgange
            .Do(_ => CheckAndRefreshAsync()).Subscribe();
    }

    [ObservableAsProperty]
    public bool? IsGranted { get; }

    [ObservableAsProperty]
    public bool IsEnabled { get; }

    [ObservableAsProperty]
    public ConsentObservedState ConsentObservedState { get; }

    public Guid Key => _toggleConsentObservable.Key;

    public string Title => _toggleConsentObservable.Title;

    public string? Description => _toggleConsentObservable.Description;

    public ICommand UpdateConsentCommand { get; }

    public OneAppViewModel? Context { get; }

    public void Stop()
    {
        lock (_autoRefreshLocker)
        {
            _consentStateSubscription?.Dispose();
            _consentStateSubscription = null;
        }
    }

    public void Restart()
    {
        // The lock keeps Stop and Restart from interleaving, so at most one auto-refresh
        // subscription is live.
        lock (_autoRefreshLocker)
        {
            _consentStateSubscription?.Dispose();

            // Observable.Return triggers one check at once. After that, each Unknown state
            // schedules another check after _autoRefreshDelay, so with the one-second default an
            // Unknown at time t gives a check at t+1s, run on the main thread.
            _consentStateSubscription = Observable.Merge(_toggleConsentObservable
                        .ConsentState.Where(x => x == ConsentObservedState.Unknown)
                        .Delay(_autoRefreshDelay, TaskPoolScheduler)
                        .Select(_ => Unit.Default),
                    Observable.Return(Unit.Default))
                .ObserveOn(RxApp.MainThreadScheduler)
                .DoAsync(_ => CheckAndRefreshAsync())
                .Subscribe();
        }
    }

    public Task CheckAndRefreshAsync()
    {
        return _toggleConsentObservable.CheckAndRefreshAsync();
    }

    public void Dispose()
    {
        // Stop releases the auto-refresh subscription, which the disposals below do not cover.
        Stop();
        _isGrantedAsPropertyHelper.Dispose();
        _isEnabledAsPropertyHelper.Dispose();
        _consentObservedStateAsPropertyHelper.Dispose();
        _consentEnabledSubscription?.Dispose();
    }

    /// <summary>
    /// Uses the injected scheduler when one was given, otherwise RxApp.TaskpoolScheduler.
    /// </summary>
    private IScheduler TaskPoolScheduler => _scheduler ?? RxApp.TaskpoolScheduler;

    private async Task<Unit> UpdateConsentAsync(bool isGranted)
    {
        // A flow starts only when the request differs from the observed state. Unknown differs
        // from both, so false while Unknown starts the withdraw flow, and a request matching the
        // state does nothing.
        if (isGranted)
        {
            if (ConsentObservedState != ConsentObservedState.Granted)
            {
                await _toggleConsentObservable.StartGrantFlowAsync();
                return Unit.Default;
            }
        }
        else
        {
            if (ConsentObservedState is not ConsentObservedState.NotGranted)
            {
                await _toggleConsentObservable.StartWithdrawFlowAsync();
                return Unit.Default;
            }
        }

        // Newly received changes from platform are propagated through observables
        return Unit.Default;
    }
}
