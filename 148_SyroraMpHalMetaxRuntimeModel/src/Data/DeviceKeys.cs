/*
 * Holds constant string keys for subscribing and unsubscribing with the subscription service, for
 * event information, for the index of the first error, and for input and output entries.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Data
{
    internal static class DeviceKeys
    {
        public const string SubscriptionServiceUnsubscribe = "subscription_service.unsubscribe";
        public const string SubscriptionServiceSubscribe = "subscription_service.subscribe";
        public const string EventInfo = "event_info";
        public const string IndexFirstError = "index_first_error";
        public const string Input = "input";
        public const string Output = "output";
    }
}
