/*
 * Fluent builder that produces an observable collection of consent wrappers, with optional
 * viability, order, key, filter and executing-blocker settings.
 */
using System.Collections.ObjectModel;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;

namespace Syrora.OneApp.Lib.UI.Core.ViewModels.ToggleConsent;

public interface IToggleConsentBuilder
{
    IToggleConsentBuilder WithViabilities(ToggleViabilities viabilities);
    IToggleConsentBuilder WithCustomOrder(Guid[] customOrder);
    IToggleConsentBuilder WithCustomKeySelector(Func<IToggleConsent, Guid> customKeySelector);
    IToggleConsentBuilder WithCustomPredicate(Func<IToggleConsent, bool> predicate);
    IToggleConsentBuilder WithIsExecutingBlocker(OneAppViewModel context);
    ObservableCollection<ToggleConsentWrapper> Build();
}
