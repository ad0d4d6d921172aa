/*
 * Holds the subscription command names and the input key for event lists; both command names start
 * with the SubscriptionService prefix.
 */
namespace Syrora.MpHal.MfDServiceManager;

internal static class DeviceKeys
{
    public const string SubscriptionServiceUnsubscribe = "subscription_service.unsubscribe";
    public const string SubscriptionServiceSubscribe = "subscription_service.subscribe";
    public const string SubscriptionService = "subscription_service";
    public const string EventInfo = "event_info";
}
