/*
 * Wraps synchronous preference calls in already completed tasks to fit the asynchronous cache
 * contract.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Module.InAppNotifications.Core.Storage.Model;

namespace Syrora.OneApp.Module.InAppNotifications.Core.Storage;

/// <summary>
/// Keeps the message service's last ETag in the app preferences; saving null forgets it.
/// </summary>
public class InAppCommunicationApiCache(IPreferencesWrapper preferences) : IInAppCommunicationApiCache
{
    public Task<string?> RetrieveETag()
    {
        // Checking for the key first makes a missing entry return null rather than the default
        // passed to Get.
        return Task.FromResult(preferences.HasKey(InAppCommunicationApiCacheKeys.ETag)
            ? preferences.Get(InAppCommunicationApiCacheKeys.ETag, string.Empty)
            : null);
    }

    public Task SaveETag(string? eTag)
    {
        if (eTag is null)
            preferences.RemoveKey(InAppCommunicationApiCacheKeys.ETag);
        else
            preferences.Set(InAppCommunicationApiCacheKeys.ETag, eTag);
        // The preference work is already done, so a completed task is returned.
        return Task.CompletedTask;
    }
}
