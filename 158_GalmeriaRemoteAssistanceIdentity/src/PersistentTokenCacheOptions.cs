/*
 * Holds the file name, directory and client id for a persistent token cache, all validated in the
 * constructor and read-only outside the class afterwards.
 */
using System;
namespace Galmeria.RemoteAssistance.IdentityClientInterface
{
    public class PersistentTokenCacheOptions
    {
        public PersistentTokenCacheOptions(string cacheFileName, string cacheDirectory, Guid clientId)
        {
            // The Guid check runs first, so an empty id together with a null file name throws
            // ArgumentException rather than ArgumentNullException.
            if (clientId == Guid.Empty)
            {
                throw new ArgumentException("ClientId should not be an empty guid", nameof(clientId));
            }

            this.CacheFileName = cacheFileName ?? throw new ArgumentNullException(nameof(cacheFileName));
            this.CacheDirectory = cacheDirectory ?? throw new ArgumentNullException(nameof(cacheDirectory));
            this.ClientId = clientId;
        }

        public string CacheFileName { get; private set; }

        public string CacheDirectory { get; private set; }

        public Guid ClientId { get; private set; }
    }
}
