/*
 * Per-session cache container holding at most one GenericCacheData instance per concrete type,
 * created on demand by Get<T>. CacheDataLocker locks on SyncObject. Copy builds a new package for
 * another session and copies every entry through the entry's own Copy, and Assign then takes over
 * that package's dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    [DataContract]
    internal class CacheDataPackage {

        public object SyncObject { get; private set; }

        public string FittingSessionId { get; private set; }

        [DataMember(Order = 10)]
        public string SchemaVersion { get; set; }

        [DataMember(Order = 20)]
        public string ApplicationVersion { get; set; }

	    [DataMember(Order = 30)]
        private ConcurrentDictionary<Type, GenericCacheData> Data { get; set; }

        public CacheDataPackage(string fittingSessionId) {
            SyncObject = new object();
            FittingSessionId = fittingSessionId;
            // Each new package, including one made by Copy, gets fresh random GUID strings for
            // both version fields.
            SchemaVersion = Guid.NewGuid().ToString();
            ApplicationVersion = Guid.NewGuid().ToString();
            Data = new ConcurrentDictionary<Type, GenericCacheData>();
        }

        public T Get<T>() where T : GenericCacheData, new() {
            var type = typeof(T);
            // Keyed by the exact typeof(T), so asking for a base and a derived type yields two
            // separate entries.
            return (T)Data.GetOrAdd(type, _ => new T());
        }

        public void Clear() {
            Data.Clear();
        }

        public CacheDataPackage Copy(string destinationSessionId) {
            var cacheCopy = new CacheDataPackage(destinationSessionId);
            
            foreach (var pair in Data)
            {
                // Null entries stay null through the ?. operator instead of throwing.
                cacheCopy.Data[pair.Key] = pair.Value?.Copy();
            }

            return cacheCopy;
        }

        public void Assign(CacheDataPackage cacheCopy) {
            // Takes the other package's dictionary itself, not a copy; in
            // ApplicationCacheDataStorage.Copy the source package is a local that is then dropped,
            // so nothing else holds it.
            Data = cacheCopy.Data;
        }
    }

    /// <summary>
    /// Subclasses stored in packages are listed as known types so the data contract serializer can
    /// handle them behind this base type.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [KnownType(typeof(TrimmerManagerData))]
    [KnownType(typeof(ResponseManagerData))]
    [KnownType(typeof(ProgramManagerData))]
    public abstract class GenericCacheData {
        public abstract GenericCacheData Copy();
    }
}
