/*
 * Opens the something-went-wrong page, keeps the caller's completion handler, and on close goes
 * back under its tag before reporting success to that handler.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.SomethingWentWrong;

public sealed class SomethingWentWrongPopupFacade(INavigationService navigationService) : ISomethingWentWrongPopupFacade, ISomethingWentWrongFlow
{
    private readonly NavigationTag _tag = new(nameof(SomethingWentWrongPopupFacade));
    /// <summary>
    /// Replaced by each Start and null until Start has run.
    /// </summary>
    private CompletionHandler? _completionHandler;

    public Task Start(CompletionHandler completionHandler)
    {
        _completionHandler = completionHandler;
        return navigationService.NavigateToAsync<SomethingWentWrongViewModel>(new NavigationTag(nameof(SomethingWentWrongPopupFacade)));
    }

    /// <summary>
    /// Reports success on every close, after the back navigation has completed.
    /// </summary>
    public async Task CloseAsync()
    {
        await navigationService.GoBackAsync(_tag);
        await _completionHandler.InvokeSuccessHandler();
    }
}
