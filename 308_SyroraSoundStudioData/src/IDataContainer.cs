/*
 * A generic store of repository objects keyed by Guid, covering lookup, listing, storing, deleting
 * and reloading items, plus opening streams addressed by URI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Syrora.SoundStudio.Data.Observables;

namespace Syrora.SoundStudio.Data
{
    public interface IDataContainer<T> where T : IDataRepositoryObject
    {
        T Get(Guid id);
        bool Contains(Guid id);
        IReadOnlyCollection<T> GetAll();
        Stream LoadStreamForUri(Uri uri);
        void Store(T item);
        void Delete(T item);
        void ReloadFromRepository(Guid id, bool reloadInline);
    }
}
