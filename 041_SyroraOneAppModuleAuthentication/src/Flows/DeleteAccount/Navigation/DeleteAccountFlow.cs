/*
 * Runs account deletion. Start resets the state, opens the confirmation page under the flow's tag
 * and reports FlowStarted once that navigation completes. GoNextAsync either finishes the flow or,
 * when online, deletes the account and shows the success page. FinishAsync removes every page with
 * the tag, reports the deleted flag as the result and completes the stream.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Models;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.Navigation;

/// <summary>
/// Asks to confirm, deletes the account at the sign-in service and tells that it is done. The flow's result is
/// whether the account was deleted.
/// </summary>
public sealed class DeleteAccountFlow(
    INavigationService navigationService,
    IAuthenticationManager authenticationManager,
    IPopupFacade popups) : IDeleteAccountFlow
{
    /// <summary>
    /// One tag for all of the flow's pages, so a single RemovePagesAsync clears both the
    /// confirmation and the success page.
    /// </summary>
    private readonly NavigationTag _tag = new(nameof(DeleteAccountFlow));
    /// <summary>
    /// A replay subject lets a subscriber that arrives after FlowStarted or the result still
    /// receive them.
    /// </summary>
    private ReplaySubject<FlowProgress<bool>> _subject = new();
    /// <summary>
    /// Set only after a successful deletion; it makes any later GoNextAsync finish instead of
    /// deleting again.
    /// </summary>
    private bool _isDeleted;

    public IObservable<FlowProgress<bool>> Start()
    {
        // A fresh subject per run, because the previous run's subject has already completed.
        _subject = new ReplaySubject<FlowProgress<bool>>();
        _isDeleted = false;
        Observable.FromAsync(() => navigationService.NavigateToAsync<DeleteAccountConfirmViewModel>(_tag))
            .Subscribe(_ => _subject.OnNext(new FlowStarted<bool>()));
        return _subject.AsObservable();
    }

    public async Task GoNextAsync(DeleteAccountNavigationParameter navigationParameter)
    {
        // Cancel from either page, or any call after a deletion, ends the flow; for example, the
        // success page's back sends true and finishes with result true.
        if (navigationParameter.IsCancelled || _isDeleted)
        {
            await FinishAsync();
            return;
        }

        // The deletion is run through the no-internet popup's RunIfInternetAvailable.
        await popups.NoInternet.RunIfInternetAvailable(async () =>
        {
            if (await authenticationManager.DeleteAccountAsync() == AccountFlowResult.Success)
            {
                _isDeleted = true;
                await navigationService.NavigateToAsync<DeleteAccountSuccessViewModel>(_tag);
            }
            else
            {
                // Any result other than Success shows the error popup, then finishes with
                // _isDeleted still false, so the flow reports false.
                await popups.SomethingWentWrong.Start();
                await FinishAsync();
            }
        });
    }

    private async Task FinishAsync()
    {
        await navigationService.RemovePagesAsync(_tag);
        // The bool converts implicitly to a FlowResult<bool>.
        _subject.OnNext(_isDeleted);
        _subject.OnCompleted();
    }
}
