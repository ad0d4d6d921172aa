/*
 * Repository record holding the list of cached consent entries under one id; the JSON constructor
 * lets deserialization fill the get-only properties.
 */
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.User.Consent.Cache
{
    public sealed class ConsentPermanentCacheStoreable : IStoreable
    {
        [JsonConstructor]
        public ConsentPermanentCacheStoreable(Guid id, ICollection<ConsentSavedData> consentData)
        {
            Id = id;
            ConsentData = consentData;
        }

        public Guid Id { get; }

        public ICollection<ConsentSavedData> ConsentData { get; }
    }
}
