/*
 * Drives the marketing consent page. Start stores the toggle request, creates a fresh
 * ReplaySubject that reports progress, builds the dispatcher and navigates to the page. GoNext
 * hands the user's choice to that dispatcher. The dispatcher can grant or reject consent through
 * the request's delegates behind an internet check, open the privacy notice, or go back. A
 * successful grant, a rejection and going back all remove the tagged pages, then emit Unit and
 * complete the subject. A grant that does not return Granted shows an error popup and completes
 * the subject without removing pages. Start must run before GoNext, because until then the
 * dispatcher does nothing.
 */
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.LogPoints.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Module.Authentication.Core.Consents;
using Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.ViewModels;
// using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Navigation.Models;
using Syrora.OneApp.Module.Authentication.Core.Models;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.Navigation;

public class MarketingConsentFlow : IMarketingConsentFlow
{
    private readonly INavigationService _navigationService;
    private readonly IMarketingDocumentExplorer _marketingDocumentExplorer;
    private readonly IServiceNotAvailablePopupFacade _serviceNotAvailablePopupFacade;
    private readonly INoInternetPopupFacade _noInternetPopupFacade;
    private readonly ISomethingWentWrongPopupFacade _somethingWrongFacade;
    private readonly IPrivacyNoticeEventLogger _privacyNoticeEventLogger;

    /// <summary>
    /// A single tag marks the pages this flow pushes, so GoBack can remove them by the same tag.
    /// </summary>
    private readonly NavigationTag _navigationTag = new(nameof(MarketingConsentFlow));

    /// <summary>
    /// This subject is recreated on every Start. Because it is a ReplaySubject, a subscriber that
    /// attaches after FlowStarted or after completion still receives those notifications.
    /// </summary>
    private ReplaySubject<FlowProgress<Unit>>? _marketingConsentSubject;
    private MarketingToggleRequest? _marketingToggleRequest;
    /// <summary>
    /// Until Start replaces this function, GoNext completes without doing anything.
    /// </summary>
    private Func<GoNextVariant, Task> _goNextFunction = _ => Task.CompletedTask;

    public MarketingConsentFlow(
        INavigationService navigationService,
        IMarketingDocumentExplorer marketingDocumentExplorer,
        IServiceNotAvailablePopupFacade serviceNotAvailablePopupFacade,
        INoInternetPopupFacade noInternetPopupFacade,
        ISomethingWentWrongPopupFacade somethingWrongFacade,
        IPrivacyNoticeEventLogger privacyNoticeEventLogger)
    {
        _navigationService = navigationService;
        _marketingDocumentExplorer = marketingDocumentExplorer;
        _serviceNotAvailablePopupFacade = serviceNotAvailablePopupFacade;
        _noInternetPopupFacade = noInternetPopupFacade;
        _somethingWrongFacade = somethingWrongFacade;
        _privacyNoticeEventLogger = privacyNoticeEventLogger;
    }

    public IObservable<FlowProgress<Unit>> Start(MarketingToggleRequest request)
    {
        _marketingToggleRequest = request;
        _marketingConsentSubject = new ReplaySubject<FlowProgress<Unit>>();
        _goNextFunction = PrepareGoNextFlows();

        // The navigation task is not awaited, so the observable is returned before the page is
        // shown; FlowStarted follows once it is.
        var subject = _marketingConsentSubject;
        // The local copy is captured so that FlowStarted still goes to this call's subject, even
        // if a later Start has swapped the field before navigation finishes.
        _navigationService
            .NavigateToAsync<MarketingConsentViewModel>(_navigationTag, true)
            .ToObservable().Subscribe(_ => subject.OnNext(new FlowStarted<Unit>()));

        return _marketingConsentSubject.AsObservable();
    }

    public Task GoNext(GoNextVariant variant)
    {
        return _goNextFunction(variant);
    }

    private Func<GoNextVariant, Task> PrepareGoNextFlows()
    {
        // The handler is chosen by runtime type. An unknown subclass makes GoNext throw
        // synchronously when it is called, not when the function is built.
        return variant =>
            variant switch
            {
                Grant grant => GrantMarketingConsent(
                    firstName: grant.FirstName,
                    lastName: grant.LastName),

                NotNow => RejectMarketingConsent(),

                Privacy => _marketingDocumentExplorer.Open(
                    MarketingDocumentType.PrivacyNotice,
                    () => Task.CompletedTask,
                    GoToServiceUnavailable,
                    onSuccess: () => _privacyNoticeEventLogger.LogPrivacyEventAcknowledgedEvent(false)),

                Back => GoBack(),

                _ => throw new InvalidEnumArgumentException($"Unsupported enum value used {variant}."),
            };
    }

    /// <summary>
    /// The grant runs only once the internet check passes, and does nothing if Start never set a
    /// request. If Grant returns Granted, the pages are removed and the subject completes. Any
    /// other status opens the error popup first and then completes the subject, while the consent
    /// page stays in place.
    /// </summary>
    private async Task GrantMarketingConsent(string firstName, string lastName)
    {
        await _noInternetPopupFacade.RunIfInternetAvailable(
            async () =>
            {
                if (_marketingToggleRequest is not null)
                {
                    var result = await _marketingToggleRequest.Grant.Invoke(firstName, lastName);

                    if (result == ConsentStatus.Granted)
                    {
                        await GoBack();
                    }
                    else
                    {
                        await _somethingWrongFacade.Start();
                        // Completing here ends the flow for subscribers even though GoBack was not
                        // called and no pages were removed.
                        _marketingConsentSubject?.OnNext(Unit.Default);
                        _marketingConsentSubject?.OnCompleted();
                    }
                }
            });
    }

    /// <summary>
    /// The result of Reject is not inspected: once the Reject task finishes, the flow goes back.
    /// </summary>
    private async Task RejectMarketingConsent()
    {
        await _noInternetPopupFacade.RunIfInternetAvailable(
            async () =>
            {
                if (_marketingToggleRequest is not null)
                {
                    await _marketingToggleRequest.Reject.Invoke();
                    await GoBack();
                }
            });
    }

    /// <summary>
    /// Pages are removed before the subject completes, so subscribers see completion only after
    /// RemovePagesAsync has finished.
    /// </summary>
    private async Task GoBack()
    {
        await _navigationService.RemovePagesAsync(_navigationTag);
        _marketingConsentSubject?.OnNext(Unit.Default);
        _marketingConsentSubject?.OnCompleted();
    }

    private Task GoToServiceUnavailable()
    {
        return _serviceNotAvailablePopupFacade.Start();
    }
}
