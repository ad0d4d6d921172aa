/*
 * Asynchronous contract for reading and storing the message service's ETag.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.InAppNotifications.Core.Storage;

public interface IInAppCommunicationApiCache
{
    Task<string?> RetrieveETag();

    Task SaveETag(string? eTag);
}
