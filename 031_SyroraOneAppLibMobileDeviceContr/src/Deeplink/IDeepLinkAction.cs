/*
 * One deep link handler that asynchronously reports whether it acted on the given parameter.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;

namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;

public interface IDeepLinkAction
{
    Task<bool> ExecuteIfApplicable(DeepLinkParameter parameters);
}
