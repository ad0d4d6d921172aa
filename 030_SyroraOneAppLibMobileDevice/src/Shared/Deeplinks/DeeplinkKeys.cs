/*
 * Supplies fixed key strings for the notification id, logging type and action used in deep link
 * handling.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplinks;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.Deeplinks;

public sealed class DeeplinkKeys : IDeeplinkKeys
{
    public string IdKey => "NotificationId";

    public string LoggingTypeKey => "LoggingTypeId";

    public string ActionKey => "NotificationActionExtra";
}
