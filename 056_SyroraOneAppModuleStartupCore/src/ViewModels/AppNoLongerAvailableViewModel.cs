/*
 * Backs the screen shown when the app is no longer available: building it terminates the session,
 * the navigation parameter supplies a link to a replacement app, and a command opens that link in
 * the browser.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.Startup.Core.ViewModels;

public class AppNoLongerAvailableViewModel : ReactiveObject, INavigationAware<string>
{
    private readonly IWebBrowser _webBrowser;
    private readonly IAppLogger<AppNoLongerAvailableViewModel> _logger;
    private string? _linkToNewApp;

    [Reactive] public bool ShowLinkInfo { get; private set; }

    public ICommand GetNewAppCommand { get; }

    public AppNoLongerAvailableViewModel(
        IWebBrowser webBrowser,
        IAppLogger<AppNoLongerAvailableViewModel> logger,
        ISessionManager sessionManager)
    {
        GetNewAppCommand = ReactiveCommand.CreateFromTask(OpenLinkAsync);
        _webBrowser = webBrowser;
        _logger = logger;
        // Sets the session to terminated as soon as the view model is built. Nothing observes the
        // result; failures are logged.
        Observable.FromAsync(async () => await sessionManager.SetSessionModeAsync(new TerminatedSessionMode()))
            .Subscribe(_ => { }, ex => _logger.LogOperationFailed("Failed to terminate session", ex));
    }

    /// <summary>
    /// Browser errors are logged here and not rethrown, so they do not surface through the command.
    /// </summary>
    private async Task OpenLinkAsync()
    {
        try
        {
            await _webBrowser.OpenLinkAsync(_linkToNewApp!);
        }
        catch (Exception ex)
        {
            _logger.LogOperationFailed("Failed to open link to new app", ex);
        }
    }

    public void HandleInputParameter(string param)
    {
        _linkToNewApp = param;
        // A null or empty parameter hides the link info; for example "" gives false. The link is
        // stored as given either way.
        ShowLinkInfo = !string.IsNullOrEmpty(param);
    }
}
