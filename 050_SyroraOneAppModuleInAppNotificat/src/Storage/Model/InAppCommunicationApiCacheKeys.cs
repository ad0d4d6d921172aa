namespace Syrora.OneApp.Module.InAppNotifications.Core.Storage.Model;

/// <summary>
/// Preference keys of the message service's cache.
/// </summary>
public static class InAppCommunicationApiCacheKeys
{
    public const string ETag = "InAppNotifications_ETag";
}
