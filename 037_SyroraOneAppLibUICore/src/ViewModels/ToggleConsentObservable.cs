using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;

namespace Syrora.OneApp.Lib.UI.Core.ViewModels;

/// <summary>
/// Represents an observable toggle consent that tracks the consent state and provides methods to grant or withdraw
/// consent. This class is a thread-safe implementation that keeps track of the consent state changes and provides
/// observables for UI binding.
/// </summary>
[Open]
public class ToggleConsentObservable<TToggleConsent>
    : IToggleConsentObservable
    where TToggleConsent : IToggleConsent
{
    private readonly ISubject<ConsentObservedState> _consentState;
    private bool _disposedValue;

    public ToggleConsentObservable(TToggleConsent toggleConsent)
    : this(toggleConsent, new Subject<ConsentObservedState>()) { }

    internal ToggleConsentObservable(TToggleConsent toggleConsent, ISubject<ConsentObservedState> consentState)
    {
        ToggleConsent = toggleConsent;
        _consentState = consentState;
    }

    public string Title => ToggleConsent.Title;
    public string Description => ToggleConsent.Description;
    public Guid Key => ToggleConsent.OrderingKey;
    public IObservable<ConsentObservedState> ConsentState => _consentState.AsObservable();
    public IObservable<bool> IsEnabled => ToggleConsent.IsToggleEnabled;
    protected TToggleConsent ToggleConsent { get; }

    public Task StartGrantFlowAsync()
    {
        ResetConsentState();

        // The continuation runs whether the flow succeeds, fails or is cancelled, and the returned
        // task completes once the refresh has started, not when it finishes.
        return ToggleConsent
            .StartGrantFlowAsync()
            .ContinueWith(_ => CheckAndRefreshAsync());
    }

    public Task StartWithdrawFlowAsync()
    {
        ResetConsentState();

        return ToggleConsent
            .StartWithdrawFlowAsync()
            .ContinueWith(_ => CheckAndRefreshAsync());
    }
    private int _isInRefresh = 0;
    private const int _trueValue = 1;
    private const int _falseValue = 0;

    public async Task CheckAndRefreshAsync()
    {
        // Only one refresh runs at a time: a call arriving while the flag is 1 returns at once
        // without publishing anything.
        if (Interlocked.CompareExchange(ref _isInRefresh, _trueValue, _falseValue) == _falseValue)
        {
            try
            {
                // Subscribers see NotSet while the lookup is pending.
                ResetConsentState();
                var isGranted = await ToggleConsent.IsGrantedAsync();
                // A null answer maps to Unknown, true to Granted, false to NotGranted.
                var observedState = isGranted is null
                    ? ConsentObservedState.Unknown
                    : isGranted.Value
                        ? ConsentObservedState.Granted
                        : ConsentObservedState.NotGranted;
                // The flag is cleared before publishing, so a subscriber reacting to the new state can
                // start another refresh. If IsGrantedAsync throws, the catch below clears the flag
                // and rethrows.
                _isInRefresh = _falseValue;
                _consentState.OnNext(observedState);
            }
            catch
            {
                _isInRefresh = _falseValue;
                throw;
            }
        }

    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (_disposedValue)
            return;

        if (disposing)
        {
            // Completion is sent before disposal so subscribers end normally; the flag is set
            // afterwards, so a second call does nothing.
            _consentState.OnCompleted();
            (_consentState as IDisposable)?.Dispose();
        }

        _disposedValue = true;
    }

    private void ResetConsentState()
    {
        _consentState.OnNext(ConsentObservedState.NotSet);
    }
}
