/*
 * Turns an incoming Android intent into a deep-link parameter and either runs it at once or stores
 * it for later. The constructor wires a chain of handlers: URL first, then notification action,
 * then notification id. The first handler that recognises the intent produces the parameter, and
 * the rest of the chain is skipped.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Android.Deeplinks;

using Syrora.OneApp.Lib.MobileDevice.Shared.Deeplinks;
using System;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;
using Content = global::Android.Content;
using System.Diagnostics.CodeAnalysis;

[SuppressMessage("StyleCop.CSharp.LayoutRules", "SA1501:Statement should not be on a single line", Justification = "Composing intent in a single linand is considered a more readable")]
internal sealed class AndroidDeepLinkExtractor : IDeepLinkExtractor<Content.Intent>
{
    /// <summary>
    /// Lazy, so the launcher is resolved only when a deep link is actually found.
    /// </summary>
    private readonly Lazy<IDeepLinkActionLauncher> _deepLinkActionLauncher;
    private readonly AndroidDeeplinkExtractorHandler _urlDeepLink = new UrlDeepLinkHandler();

    public AndroidDeepLinkExtractor(Lazy<IDeepLinkActionLauncher> deepLinkActionLauncher, NotificationIdDeepLinkHandler notificationIdDeepLinkHandler, NotificationActionDeepLinkHandler notificationActionDeepLinkHandler)
    {
        _deepLinkActionLauncher = deepLinkActionLauncher;
        // The order of these SetNext calls sets the priority; for example, an intent carrying both
        // a data URL and a notification action is treated as a URL link.
        _urlDeepLink.SetNext(notificationActionDeepLinkHandler);
        notificationActionDeepLinkHandler.SetNext(notificationIdDeepLinkHandler);
    }

    public void ExtractAndRun(Content.Intent platformSpecificData, DeepLinkExecutionType executionType)
    {
        var deepLinkParameter = _urlDeepLink.Handle(platformSpecificData, executionType);

        RegisterOrRunDeepLink(deepLinkParameter, executionType);
    }

    /// <summary>
    /// A null parameter means no handler matched or creation failed, and nothing is run or
    /// registered.
    /// </summary>
    private void RegisterOrRunDeepLink(DeepLinkParameter? deepLinkParameter, DeepLinkExecutionType executionType)
    {
        if (deepLinkParameter != null)
        {
            // Every execution type other than Deferred launches immediately. The launch task is
            // not awaited, so its failures do not reach this caller.
            if (executionType == DeepLinkExecutionType.Deferred)
            {
                // will be executed later, when HMI is ready to launch that piece of data
                _deepLinkActionLauncher.Value.RegisterDeferredAction(deepLinkParameter);
            }
            else
            {
                // the action (navigation) will be executed as soon as possible. If closed - app will be navigated to opened page
                _ = _deepLinkActionLauncher.Value.LaunchActionAsync(deepLinkParameter);
            }
        }
    }
}
