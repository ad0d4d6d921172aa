/*
 * Sends deep link parameters to actions, either at once or after registering one for a later
 * LaunchDeferredActionAsync call.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;

namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;

public interface IDeepLinkActionLauncher
{
    void RegisterDeferredAction(DeepLinkParameter parameter);
    Task LaunchDeferredActionAsync();

    Task LaunchActionAsync(DeepLinkParameter parameter);
}
