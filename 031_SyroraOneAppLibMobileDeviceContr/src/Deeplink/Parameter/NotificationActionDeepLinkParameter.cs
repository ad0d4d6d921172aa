/*
 * Deep link parameter that holds a notification action id. Instances come only from TryCreate,
 * because the constructor is private.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;

public sealed class NotificationActionDeepLinkParameter : DeepLinkParameter
{
    public string ActionId { get; }

    private NotificationActionDeepLinkParameter(
        DeepLinkExecutionType executionType, string actionId)
        : base(executionType)
    {
        ActionId = actionId;
    }

    public static DeepLinkParameter? TryCreate(DeepLinkExecutionType executionType, string? actionIdentifier)
    {
        // A null or empty identifier yields null, so callers must handle a missing parameter.
        return string.IsNullOrEmpty(actionIdentifier) ? null : new NotificationActionDeepLinkParameter(executionType, actionIdentifier);
    }
}
