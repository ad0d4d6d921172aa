/*
 * Builds an observable collection of consent wrappers. It filters the injected consents by
 * viability flags and a predicate, orders them, drops those whose asynchronous feature check
 * fails, and adds the rest on the main thread. The fluent setters only store settings, so they
 * must be called before Build.
 */
using System.Collections.ObjectModel;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using ReactiveUI;

namespace Syrora.OneApp.Lib.UI.Core.ViewModels.ToggleConsent;

/// <summary>
/// A builder class for constructing a collection of <see cref="ToggleConsentWrapper"/> instances, allowing customization of ordering, filtering, and the context in which these wrappers are propagated.
/// </summary>
public sealed class ToggleConsentBuilder : IToggleConsentBuilder
{
    private Guid[] _consentsOrder = ToggleConsentsOrderingIds.DefaultConsentsOrder;
    private Func<IToggleConsent, Guid> _keySelector = ToggleConsentsOrderingIds.DefaultKeySelector;
    private readonly IEnumerable<IToggleConsent> _toggleConsents;
    private ToggleViabilities _viabilities;
    /// <summary>
    /// Accepts every consent until WithCustomPredicate replaces it.
    /// </summary>
    private Func<IToggleConsent, bool> _customPredicate = (IToggleConsent consent) => true;
    /// <summary>
    /// Stays null unless WithIsExecutingBlocker sets it, and is passed as-is to each wrapper.
    /// </summary>
    private OneAppViewModel _context;

    private readonly IScheduler _scheduler;

    public ToggleConsentBuilder(IEnumerable<IToggleConsent> toggleConsents, IScheduler scheduler = null)
    {
        _toggleConsents = toggleConsents;
        // Without an injected scheduler, feature checks run on the ReactiveUI task pool scheduler.
        _scheduler = scheduler ?? RxApp.TaskpoolScheduler;
    }

    public IToggleConsentBuilder WithViabilities(ToggleViabilities viabilities)
    {
        _viabilities = viabilities;
        return this;
    }

    public IToggleConsentBuilder WithCustomOrder(Guid[] customOrder)
    {
        _consentsOrder = customOrder;
        return this;
    }

    public IToggleConsentBuilder WithCustomKeySelector(Func<IToggleConsent, Guid> customKeySelector)
    {
        _keySelector = customKeySelector;
        return this;
    }

    public IToggleConsentBuilder WithCustomPredicate(Func<IToggleConsent, bool> predicate)
    {
        _customPredicate = predicate;
        return this;
    }

    public IToggleConsentBuilder WithIsExecutingBlocker(OneAppViewModel context)
    {
        _context = context;
        return this;
    }

    public ObservableCollection<ToggleConsentWrapper> Build()
    {
        var result = new ObservableCollection<ToggleConsentWrapper>();
        // The collection is returned before it is filled, because wrappers arrive later on the
        // main thread, so callers may see it empty at first.
        UpdateToggleConsentWrappers(result);
        return result;
    }

    private void UpdateToggleConsentWrappers(ObservableCollection<ToggleConsentWrapper> wrappers)
    {
        // A consent passes only if its Viabilities include every flag set in _viabilities. The
        // first ObserveOn moves the feature checks onto _scheduler, and the second moves wrapper
        // creation results back to the main thread before each one is added.
        _toggleConsents
            .Where(x => x.Viabilities.HasFlag(_viabilities))
            .Where(_customPredicate)
            .OrderAlike(_consentsOrder, _keySelector)
            .ToObservable()
            .ObserveOn(_scheduler)
            .WhereAsync(toggle => toggle.IsFeatureSupported())
            .Select((IToggleConsent t) => new ToggleConsentWrapper(t, _context))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(wrappers.Add);
    }
}
