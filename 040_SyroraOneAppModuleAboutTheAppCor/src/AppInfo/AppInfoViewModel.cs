using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.LogPoints.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink;
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Module.AboutTheApp.Core.Notifications;

namespace Syrora.OneApp.Module.AboutTheApp.Core.AppInfo;

/// <summary>
/// Defines the <see cref="AppInfoViewModel" />.
/// </summary>
public sealed class AppInfoViewModel : ReactiveObject, IContainBackButton, IContainAlertBar
{
    /// <summary>
    /// Defines the _webBrowser.
    /// </summary>
    private readonly IWebBrowser _webBrowser;

    /// <summary>
    /// Defines the _localizer.
    /// </summary>
    private readonly ILocalizer _localizer;

    /// <summary>
    /// Defines the _marketingDocumentExplorer.
    /// </summary>
    private readonly IMarketingDocumentExplorer _marketingDocumentExplorer;

    /// <summary>
    /// Defines the _flow.
    /// </summary>
    private readonly IAboutTheAppFlow _flow;
    private readonly IPrivacyNoticeEventLogger _privacyNoticeEventLogger;

    /// <summary>
    /// Initializes a new instance of the <see cref="AppInfoViewModel"/> class.
    /// </summary>
    /// <param name="webBrowser">The <see cref="IWebBrowser"/>.</param>
    /// <param name="localizer">The <see cref="ILocalizer"/>.</param>
    /// <param name="appConfiguration">The <see cref="IAppConfiguration"/>.</param>
    /// <param name="marketingDocumentExplorer">The <see cref="IMarketingDocumentExplorer"/>.</param>
    /// <param name="flow">The <see cref="IAboutTheAppFlow"/>.</param>
    /// <param name="alertBarViewModelBuilder">The <see cref="IAlertBarViewModelBuilder"/>.</param>
    /// <param name="privacyNoticeEventLogger">The <see cref="IPrivacyNoticeEventLogger"/>.</param>
    public AppInfoViewModel(
        IWebBrowser webBrowser,
        ILocalizer localizer,
        IAppConfiguration appConfiguration,
        IMarketingDocumentExplorer marketingDocumentExplorer,
        IAboutTheAppFlow flow,
        IAlertBarViewModelBuilder alertBarViewModelBuilder,
        IPrivacyNoticeEventLogger privacyNoticeEventLogger)
    {
        _webBrowser = webBrowser;
        _localizer = localizer;
        _marketingDocumentExplorer = marketingDocumentExplorer;
        _flow = flow;
        _privacyNoticeEventLogger = privacyNoticeEventLogger;

        AppInfoLinkCommand = ReactiveCommand.CreateFromTask(OpenAppInfoLink);

        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);

        OpenPrivacyNoticeLinkCommand = ReactiveCommand.CreateFromTask(OpenPrivacyNotice);

        GoToOpenSourceSoftwareCommand = ReactiveCommand.CreateFromTask(flow.ShowOpenSourceSoftwareView);

        var currentAppVersion = appConfiguration.ApplicationVersion;
        AppName = appConfiguration.ApplicationFullName;
        // Only major.minor.patch is shown, for example 2.4.1; the build id goes in a separate
        // field and is not part of this string.
        AppVersion = $"{currentAppVersion.Major}.{currentAppVersion.Minor}.{currentAppVersion.Patch}";
        AppBuildNumber = currentAppVersion.BuildId.ToString();
        AppInfoProductionYear = appConfiguration.ApplicationProductionYear;

        AlertBarViewModel = alertBarViewModelBuilder.Build();
    }

    /// <summary>
    /// Gets the AlertBarViewModel.
    /// </summary>
    public IAlertBarViewModel AlertBarViewModel { get; }

    /// <summary>
    /// Gets the GoBackCommand.
    /// </summary>
    public ICommand GoBackCommand { get; }

    /// <summary>
    /// Gets the AppInfoLinkCommand.
    /// </summary>
    public ICommand AppInfoLinkCommand { get; }

    /// <summary>
    /// Gets the OpenPrivacyNoticeLinkCommand.
    /// </summary>
    public ICommand OpenPrivacyNoticeLinkCommand { get; }

    /// <summary>
    /// Gets the GoToOpenSourceSoftwareCommand.
    /// </summary>
    public ICommand GoToOpenSourceSoftwareCommand { get; }

    /// <summary>
    /// Gets the AppName.
    /// </summary>
    public string AppName { get; }

    /// <summary>
    /// Gets the AppVersion.
    /// </summary>
    public string AppVersion { get; }

    /// <summary>
    /// Gets the AppBuildNumber.
    /// </summary>
    public string AppBuildNumber { get; }

    /// <summary>
    /// Gets the AppInfoProductionYear.
    /// </summary>
    public string AppInfoProductionYear { get; }

    /// <summary>
    /// The OpenAppInfoLink.
    /// </summary>
    /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
    private Task OpenAppInfoLink()
    {
        // The link is a localized string, so each language can point somewhere different;
        // UriBuilder throws if the translated value is not a valid URI, and that exception reaches
        // the command.
        var linkURL = new UriBuilder(_localizer.GetString("AppInfoView_AppInfoLink"));
        var uri = linkURL.Uri;

        // This goes through the web browser service directly, with no check for connectivity and
        // no popup callbacks, unlike the privacy notice.
        return _webBrowser.OpenLinkAsync(uri.ToString());
    }

    /// <summary>
    /// The OpenPrivacyNotice.
    /// </summary>
    /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
    private Task OpenPrivacyNotice()
    {
        // The success callback logs the privacy notice as viewed with false, and it only runs if
        // the document explorer reports that the document opened.
        return _marketingDocumentExplorer.Open(
            MarketingDocumentType.PrivacyNotice,
            _flow.NotifyNoInternetAsync,
            _flow.NotifyServiceUnavailableAsync,
            () => _privacyNoticeEventLogger.LogPrivacyEventAcknowledgedEvent(false));
    }
}
