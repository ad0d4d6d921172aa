/*
 * Navigation passes the message in through HandleInputParameter. OpenLinkCommand runs
 * OpenLinkAsync as a reactive command, which cannot run again while a previous execution is still
 * in progress. IsEmailCannotCompose is set only on the clipboard fallback path, and nothing in
 * this class clears it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink;
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Mail;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.InAppNotifications.Core.MarketingCommunication;

namespace Syrora.OneApp.Module.InAppNotifications.Core.ViewModels;

/// <summary>
/// One marketing message. Its link opens in the browser; a mail link opens the mail composer, or - where no mail
/// can be composed - the address is copied and the page tells so.
/// </summary>
public class InAppNotificationDetailsViewModel : ReactiveObject, INavigationAware<MarketingCommunicationMessage>
{
    private const string MailScheme = "mailto:";

    private readonly IWebBrowser _webBrowser;
    private readonly IMailComposer _mailComposer;
    private readonly IClipboardWrapper _clipboard;

    public InAppNotificationDetailsViewModel(IWebBrowser webBrowser, IMailComposer mailComposer, IClipboardWrapper clipboard)
    {
        _webBrowser = webBrowser;
        _mailComposer = mailComposer;
        _clipboard = clipboard;
        OpenLinkCommand = ReactiveCommand.CreateFromTask(OpenLinkAsync);
    }

    [Reactive] public MarketingCommunicationMessage? Notification { get; private set; }

    /// <summary>
    /// Turns true when a mail link falls back to the clipboard; it is never set back to false here.
    /// </summary>
    [Reactive] public bool IsEmailCannotCompose { get; private set; }

    public ICommand OpenLinkCommand { get; }

    public void HandleInputParameter(MarketingCommunicationMessage param)
    {
        Notification = param;
    }

    private async Task OpenLinkAsync()
    {
        // Does nothing when no message is set or the message has no link.
        if (Notification?.Link is not { } link)
            return;

        // The prefix check ignores case, so "MAILTO:" also counts as a mail link.
        if (!link.StartsWith(MailScheme, StringComparison.OrdinalIgnoreCase))
        {
            await _webBrowser.OpenLinkAsync(link);
            return;
        }

        // Everything after the scheme becomes the address; for example, "mailto:someone" gives
        // "someone".
        var address = link.Substring(MailScheme.Length);
        // ComposeMail is called only when CanSendEmail returns true. If composing returns false,
        // the address is copied to the clipboard as well.
        if (_mailComposer.CanSendEmail() && await _mailComposer.ComposeMail(address))
            return;

        await _clipboard.CopyToClipboardAsync(address);
        IsEmailCannotCompose = true;
    }
}
