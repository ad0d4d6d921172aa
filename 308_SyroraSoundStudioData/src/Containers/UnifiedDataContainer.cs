/*
 * Puts a core and a user container of the same kind behind one interface. Reads ask the user
 * container first. Writes, stream loads and deletes go only to the user container, and reloads go
 * to whichever container holds the id. The sealed subclasses add each kind's extra queries,
 * merging core and user results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Syrora.SoundStudio.Data.Observables;

namespace Syrora.SoundStudio.Data.Containers
{
    /// <summary>
    /// Joins the preset (core) items and the user's items of one kind. A user item shadows a core item with the same id;
    /// changes always go to the user's items.
    /// </summary>
    internal abstract class UnifiedDataContainer<TObservable, TContainer> : IDataContainer<TObservable>
        where TObservable : class, IDataRepositoryObject
        where TContainer : class, IDataContainer<TObservable>
    {
        protected UnifiedDataContainer(TContainer core, TContainer user)
        {
            Core = core;
            User = user;
        }

        protected TContainer Core { get; }

        protected TContainer User { get; }

        public TObservable Get(Guid id)
        {
            // Falls back to core only when the user container has no item with the id.
            return User.Get(id) ?? Core.Get(id);
        }

        public bool Contains(Guid id)
        {
            return User.Contains(id) || Core.Contains(id);
        }

        public IReadOnlyCollection<TObservable> GetAll()
        {
            var user = User.GetAll();
            // Core items whose id is in the user container are left out, then user items are
            // appended. For example, core {A, B} and user {B', C} give [A, B', C].
            return Core.GetAll().Where(c => !User.Contains(c.Id)).Concat(user).ToList();
        }

        public Stream LoadStreamForUri(Uri uri)
        {
            return User.LoadStreamForUri(uri);
        }

        public void Store(TObservable item)
        {
            // Storing an item taken from core adds it to the user container under the same id.
            // From then on it shadows the core entry.
            User.Store(item);
        }

        public void Delete(TObservable item)
        {
            // Only user items can be deleted. Deleting a user item that shadows a core item makes
            // the core one visible again.
            if (!User.Contains(item.Id))
            {
                throw new InvalidOperationException("Preset content cannot be deleted.");
            }

            User.Delete(item);
        }

        public void ReloadFromRepository(Guid id, bool reloadInline)
        {
            // A shadowed core item is never reloaded, since the user container holds its id.
            if (User.Contains(id))
            {
                User.ReloadFromRepository(id, reloadInline);
            }
            else
            {
                Core.ReloadFromRepository(id, reloadInline);
            }
        }
    }

    internal sealed class UnifiedTagDataContainer : UnifiedDataContainer<ObservableTag, ITagDataContainer>, ITagDataContainer
    {
        public UnifiedTagDataContainer(ITagDataContainer core, ITagDataContainer user) : base(core, user)
        {
        }

        /// <summary>
        /// Both lists give the core results followed by the user results.
        /// </summary>
        public IReadOnlyCollection<ObservableTag> GetAllRegular() => Core.GetAllRegular().Concat(User.GetAllRegular()).ToList();

        public IReadOnlyCollection<ObservableTag> GetAllFeature() => Core.GetAllFeature().Concat(User.GetAllFeature()).ToList();
    }

    internal sealed class UnifiedPicturesDataContainer : UnifiedDataContainer<ObservablePicture, IPicturesDataContainer>, IPicturesDataContainer
    {
        public UnifiedPicturesDataContainer(IPicturesDataContainer core, IPicturesDataContainer user) : base(core, user)
        {
        }
    }

    internal sealed class UnifiedSoundDataContainer : UnifiedDataContainer<ObservableSound, ISoundDataContainer>, ISoundDataContainer
    {
        public UnifiedSoundDataContainer(ISoundDataContainer core, ISoundDataContainer user) : base(core, user)
        {
        }

        /// <summary>
        /// A sound with audio is always stored with the user container.
        /// </summary>
        public void Store(ObservableSound sound, Stream audioStream) => User.Store(sound, audioStream);
    }

    internal sealed class UnifiedBackgroundDataContainer : UnifiedDataContainer<ObservableBackground, IBackgroundDataContainer>, IBackgroundDataContainer
    {
        public UnifiedBackgroundDataContainer(IBackgroundDataContainer core, IBackgroundDataContainer user) : base(core, user)
        {
        }
    }

    internal sealed class UnifiedSceneDataContainer : UnifiedDataContainer<ObservableScene, ISceneDataContainer>, ISceneDataContainer
    {
        public UnifiedSceneDataContainer(ISceneDataContainer core, ISceneDataContainer user) : base(core, user)
        {
        }

        /// <summary>
        /// User scenes come first, then core scenes whose id the user container does not shadow.
        /// </summary>
        public IEnumerable<ObservableScene> GetScenesUsingSound(Guid soundId) => User.GetScenesUsingSound(soundId).Concat(Core.GetScenesUsingSound(soundId).Where(s => !User.Contains(s.Id)));
    }
}
