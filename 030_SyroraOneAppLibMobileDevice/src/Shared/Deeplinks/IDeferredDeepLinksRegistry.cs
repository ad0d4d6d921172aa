/*
 * Holds one deep-link parameter for later: registering it, reading it back, checking that one
 * exists, and marking it handled.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.Deeplinks;

internal interface IDeferredDeepLinksRegistry
{
    void RegisterDeferred(DeepLinkParameter parameter);

    DeepLinkParameter? RegisteredParameter { get; }

    bool HasAnyDeepLink { get; }

    void MarkDeepLinkHandled();
}
