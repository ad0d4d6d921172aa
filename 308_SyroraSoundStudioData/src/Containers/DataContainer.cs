/*
 * Keeps two views of the same items: the model list it was given and a dictionary of observables
 * keyed by id. Initialize builds the dictionary from the models. Store and Delete change both
 * views and then call Repository.Flush, and ReloadFromRepository rebuilds one observable from its
 * model. Subclasses supply GetId and the two conversions, and may override Reload to update an
 * observable in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Syrora.SoundStudio.Data.Observables;

namespace Syrora.SoundStudio.Data.Containers
{
    /// <summary>
    /// The items of one kind in one package part: the stored models and the observables made from them.
    /// Storing or deleting an item changes the model list and writes the package.
    /// </summary>
    internal abstract class DataContainer<TModel, TObservable> : IDataContainer<TObservable>
        where TObservable : class, IDataRepositoryObject
    {
        private readonly IList<TModel> models;
        private readonly Dictionary<Guid, TObservable> items;

        protected DataContainer(IList<TModel> models, Dictionary<Guid, TObservable> items, IDataRepository repository, bool isPreset)
        {
            // The list and dictionary are kept by reference, not copied, so changes made here are
            // seen by whoever else holds them.
            this.models = models;
            this.items = items;
            Repository = repository;
            IsPreset = isPreset;
        }

        protected IDataRepository Repository { get; }

        protected bool IsPreset { get; }

        public void Initialize()
        {
            // Initialize rebuilds from scratch. Models that convert to null are skipped, and when
            // ids repeat the later model wins.
            items.Clear();
            foreach (var model in models)
            {
                var observable = ModelToObservable(model);
                if (observable != null)
                {
                    items[observable.Id] = observable;
                }
            }
        }

        public TObservable Get(Guid id)
        {
            TObservable item;
            return items.TryGetValue(id, out item) ? item : null;
        }

        public bool Contains(Guid id)
        {
            return items.ContainsKey(id);
        }

        public IReadOnlyCollection<TObservable> GetAll()
        {
            // GetAll returns a new list, so callers can iterate it while items are stored or
            // deleted.
            return items.Values.ToList();
        }

        public Stream LoadStreamForUri(Uri uri)
        {
            return Repository.LoadStreamForUri(uri);
        }

        public virtual void Store(TObservable item)
        {
            if (IsPreset)
            {
                throw new InvalidOperationException("Preset content cannot be changed.");
            }

            var model = ObservableToModel(item);
            // An existing model is replaced at its index, which keeps the list's order; a new one
            // is appended. Dirty tracking is reset only after the item is in the dictionary, and
            // the flush comes last.
            var index = IndexOfModel(item.Id);
            if (index < 0)
            {
                models.Add(model);
            }
            else
            {
                models[index] = model;
            }

            items[item.Id] = item;
            (item as IDirtyTracking)?.ResetIsDirty();
            Repository.Flush();
        }

        public virtual void Delete(TObservable item)
        {
            if (IsPreset)
            {
                throw new InvalidOperationException("Preset content cannot be deleted.");
            }

            // Delete removes the item and flushes even when no model with that id exists.
            var index = IndexOfModel(item.Id);
            if (index >= 0)
            {
                models.RemoveAt(index);
            }

            items.Remove(item.Id);
            Repository.Flush();
        }

        public void ReloadFromRepository(Guid id, bool reloadInline)
        {
            // A model gone from the list drops its observable. Otherwise Reload may update the
            // existing observable in place; if it does not, a new observable replaces it, but a
            // null conversion leaves the old one in place.
            var index = IndexOfModel(id);
            if (index < 0)
            {
                items.Remove(id);
                return;
            }

            var existing = Get(id);
            if (reloadInline && existing != null && Reload(existing, models[index]))
            {
                return;
            }

            var observable = ModelToObservable(models[index]);
            if (observable != null)
            {
                items[id] = observable;
            }
        }

        protected abstract Guid GetId(TModel model);

        protected abstract TObservable ModelToObservable(TModel model);

        protected abstract TModel ObservableToModel(TObservable observable);

        /// <summary>
        /// Loads the stored model back into an existing observable; false where the kind can only be made anew.
        /// </summary>
        protected virtual bool Reload(TObservable observable, TModel model)
        {
            return false;
        }

        private int IndexOfModel(Guid id)
        {
            // Scans linearly by GetId and returns the first match, or -1 when there is none.
            for (var i = 0; i < models.Count; i++)
            {
                if (GetId(models[i]) == id)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
