/*
 * Stores, updates, deletes and lists sounds held in the unified data repository, and builds each
 * new sound object from a factory. Every write locks on the repository instance, so stores,
 * updates and deletes made through this singleton run one at a time. Before a file-based sound is
 * stored, its title is made unique against all stored sounds. Deleting a sound first evicts its
 * cached audio buffer and then removes the record. Reads take no lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Models;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.PlayerInterfaces;
using Syrora.SoundStudio.Helpers;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Logic
{
    [Component(Lifecycle.Singleton)]
    public class SoundService : ISoundService
    {
        private readonly ObservableSound.Factory observableSoundFactory;
        private readonly IUnifiedDataRepository storage;
        private readonly IUniqueTitleLogic logic;
        private readonly ISoundBufferCache cache;

        public SoundService(IUnifiedDataRepository storage,
            IUniqueTitleLogic logic,
            ISoundBufferCache cache,
            ObservableSound.Factory observableSoundFactory)
        {
            this.observableSoundFactory = observableSoundFactory;
            this.storage = storage;
            this.logic = logic;
            this.cache = cache;
        }

        public void StoreSound(ISoundInfoModel sound, Stream stream)
        {
            var observableSound = observableSoundFactory.Invoke();
            // The title is only trimmed here and is not checked for uniqueness, unlike the
            // file-based overload.
            observableSound.Title = new ConstantLocalized<string>(sound.Title.Value.Trim()).ToEditable();
            lock (storage)
            {
                storage.Sounds.Store(observableSound, stream);
            }
        }

        public ObservableSound StoreSound(ISoundFileDm sound)
        {
            Validate.ArgumentIsNotNull(sound, nameof(sound));
            var observableSound = observableSoundFactory.Invoke();
            observableSound.Duration = sound.Duration;
            observableSound.CreationTimestamp = DateTime.Now;
            // Uniqueness is checked against every stored sound; for example, if "Rain" exists, an
            // incoming "Rain " is stored as "Rain 2".
            observableSound.Title = logic.GetUnique(sound.Title.Trim().ToConstantLocalized().ToEditable(), GetAllInfos());
            observableSound.Symbol = SoundSymbol.A0Custom;
            lock (storage)
            {
                // Cancellation is checked inside the lock, just before the stream is opened, so a
                // cancelled file returns null and nothing is stored.
                if (sound.IsProcessCanceled)
                {
                    return null;
                }
                // The using block disposes the stream after Store returns or throws.
                using (var s = sound.GetSoundStream())
                {
                    storage.Sounds.Store(observableSound, s);
                    return observableSound;
                }
            }
        }

        public void UpdateSound(ObservableSound sound)
        {
            lock (storage)
            {
                storage.Sounds.Store(sound);
            }
        }

        public void DeleteSound(ObservableSound sound)
        {
            lock (storage)
            {
                // The cached buffer and the repository record are both removed under the same
                // lock.
                cache.RemoveSoundBuffer(sound.AudioResourceUri);
                storage.Sounds.Delete(sound);
            }
        }

        public IEnumerable<ISoundInfoModel> GetAllInfos()
        {
            return storage.Sounds.GetAll();
        }

        public bool IsTitleDuplicated(Guid soundId, string title)
        {
            // The sound's own entry is left out, so keeping its current title is not counted as a
            // duplicate.
            var titles = GetAllInfos().Where(x => x.Id != soundId);
            return logic.IsDuplicated(title, titles);
        }

        public IEnumerable<ObservableSound> GetAllCustom()
        {
            return storage.Sounds.GetAll().Where(x => x.IsPreset == false);
        }
    }
}
