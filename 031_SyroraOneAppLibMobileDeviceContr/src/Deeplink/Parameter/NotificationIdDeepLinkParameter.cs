/*
 * Deep link parameter that carries a notification Guid and an optional logging type. It is built
 * only through TryCreate, since the constructor is private.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;

public sealed class NotificationIdDeepLinkParameter : DeepLinkParameter
{
    public Guid Id { get; }
    public string? LoggingType { get; }

    private NotificationIdDeepLinkParameter(
        DeepLinkExecutionType executionType, Guid id, string? loggingType)
        : base(executionType)
    {
        Id = id;
        LoggingType = loggingType;
    }

    public static DeepLinkParameter? TryCreate(DeepLinkExecutionType executionType, Guid? id, string? loggingType)
    {
        // Only a missing id returns null. An empty Guid or a null loggingType still produces an
        // instance.
        return id is null ? null : new NotificationIdDeepLinkParameter(executionType, id.Value, loggingType);
    }
}
