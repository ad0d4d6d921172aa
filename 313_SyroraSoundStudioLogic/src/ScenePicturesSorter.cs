/*
 * Orders the pictures for a scene so that the ones most closely tied to it come first.
 * SortPicturesForScene is a lazy iterator that runs a fixed chain of steps. It yields the scene's
 * own picture, then its background sound's picture, then pictures of scenes linked through the
 * background or that sound. Next come the pictures of the scene's preset and then custom
 * directional sounds, and the pictures of scenes sharing those sounds. Filler pictures and then
 * every remaining picture close the list. Each step checks and updates the shared
 * picturesAlreadyReturned set, so a picture yielded by one step is skipped by later ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Logic
{
    [Component(Lifecycle.Singleton, Ownership.External, new Type[] { })]
    class ScenePicturesSorter
    {
        private readonly IUnifiedDataRepository unifiedDataRepository;
        // Ids yielded so far by the running enumeration. Each step checks this set and adds the id
        // it yields, so the step order decides where a picture shared by several sources lands.
        private readonly HashSet<Guid> picturesAlreadyReturned = new HashSet<Guid>();
        // Scene list read from the repository when an enumeration starts and set to null by
        // CleanUp. The scene-lookup steps need it loaded first.
        private IEnumerable<ObservableScene> allScenes;

        public ScenePicturesSorter(IUnifiedDataRepository unifiedDataRepository)
        {
            this.unifiedDataRepository = unifiedDataRepository;
        }

        // As an iterator, this method does nothing until the caller enumerates it, and then each
        // step runs in order during MoveNext. The final CleanUp runs only if the caller enumerates
        // to the end. If enumeration stops early, the set and the scene list stay on the instance
        // until the next enumeration resets them.
        public IEnumerable<ObservablePicture> SortPicturesForScene(
            ObservableScene scene,
            IEnumerable<ObservablePicture> allPictures)
        {
            CleanUp();
            allScenes = unifiedDataRepository.Scenes.GetAll();
            if (scene.Picture != null)
            {
                // The id is recorded before yielding, so no later step returns the scene's own
                // picture again.
                picturesAlreadyReturned.Add(scene.Picture.Id);
                yield return scene.Picture;
            }

            var pictureAssignedToBackground = GetPictureAssignedToBackground(scene);
            if (pictureAssignedToBackground != null)
            {
                yield return pictureAssignedToBackground;
            }

            // This step matches scenes whose Background.Background has the same Id as this
            // scene's, not scenes that hold the background sound.
            foreach (var pictureAssignedToScenesTheBackgroundSoundBelongsTo in GetPicturesAssignedToScenesTheBackgroundSoundBelongsTo(scene))
            {
                yield return pictureAssignedToScenesTheBackgroundSoundBelongsTo;
            }

            foreach (var pictureAssignedToScenesTheBackgroundSoundBelongsTo in GetPicturesAssignedToScenesTheSoundFromTheBackgroundSoundBelongsTo(scene))
            {
                yield return pictureAssignedToScenesTheBackgroundSoundBelongsTo;
            }

            foreach (var pictureAssignedToPresetDirectionalSound in GetPicturesAssignedToPresetDirectionalSounds(scene))
            {
                yield return pictureAssignedToPresetDirectionalSound;
            }

            foreach (var pictureAssignedToCustomDirectionalSound in GetPicturesAssignedToCustomDirectionalSounds(scene))
            {
                yield return pictureAssignedToCustomDirectionalSound;
            }

            foreach (var pictureAssignedToScenesAnyOfThePresetDirectionalSoundsBelongsTo in GetPicturesAssignedToScenesAnyOfThePresetDirectionalSoundsBelongsTo(scene))
            {
                yield return pictureAssignedToScenesAnyOfThePresetDirectionalSoundsBelongsTo;
            }

            foreach (var pictureAssignedToScenesAnyOfTheCustomDirectionalSoundsBelongsTo in GetPicturesAssignedToScenesAnyOfTheCustomDirectionalSoundsBelongsTo(scene))
            {
                yield return pictureAssignedToScenesAnyOfTheCustomDirectionalSoundsBelongsTo;
            }

            var allPicturesArray = allPictures.ToArray();
            // Sorts by the ordinal order of the Guid strings, so the filler and leftover steps
            // give a fixed order whatever order the caller passed. For example, an id whose text
            // starts with "9" comes before one starting with "a".
            Array.Sort(allPicturesArray, (x, y) => string.Compare(x.Id.ToString(), y.Id.ToString(), StringComparison.Ordinal));

            foreach (var filling in GetFillingPictures(allPicturesArray))
            {
                yield return filling;
            }

            // Leftover pictures are only filtered, not recorded, so an Id that appears twice in
            // allPictures is yielded twice here.
            foreach (var pictureNotBelongingToAnySoundOrScene in GetAllPicturesNotYetReturned(allPicturesArray))
            {
                yield return pictureNotBelongingToAnySoundOrScene;
            }

            CleanUp();
        }

        private ObservablePicture GetPictureAssignedToBackground(ObservableScene scene)
        {
            var backgroundSound = GetTheBackgroundSound(scene);
            // Returns null when there is no background, no background sound, no picture on that
            // sound, or when that picture was already yielded.
            if (backgroundSound?.Picture == null || picturesAlreadyReturned.Contains(backgroundSound.Picture.Id))
            {
                return null;
            }

            picturesAlreadyReturned.Add(backgroundSound.Picture.Id);
            return backgroundSound.Picture;
        }

        private ObservableSound GetTheBackgroundSound(ObservableScene scene)
        {
            return scene.Background?.Sound;
        }

        private IEnumerable<ObservablePicture> GetPicturesAssignedToPresetDirectionalSounds(ObservableScene scene)
        {
            // ShouldReturnPicture records the id while it filters, so this lazy query marks
            // pictures as it is enumerated. Two preset sounds that share one picture yield it only
            // once.
            return GetAllPresetDirectionalSounds(scene)
                .Where(presetSound => ShouldReturnPicture(presetSound.Picture))
                .Select(presetSound => presetSound.Picture);
        }

        private IEnumerable<ObservablePicture> GetPicturesAssignedToScenesAnyOfThePresetDirectionalSoundsBelongsTo(ObservableScene scene)
        {
            return GetPicturesAssignedToScenesAnyOfTheGivenSoundsBelongsTo(GetAllPresetDirectionalSounds(scene));
        }

        private IEnumerable<ObservablePicture> GetPicturesAssignedToScenesAnyOfTheCustomDirectionalSoundsBelongsTo(ObservableScene scene)
        {
            return GetPicturesAssignedToScenesAnyOfTheGivenSoundsBelongsTo(GetAllCustomDirectionalSounds(scene));
        }

        // For each sound in turn, yields the pictures of scenes containing that sound. It skips
        // any id already yielded, including one first found through an earlier sound.
        private IEnumerable<ObservablePicture> GetPicturesAssignedToScenesAnyOfTheGivenSoundsBelongsTo(IEnumerable<ObservableSound> sounds)
        {
            foreach (var sound in sounds)
            {
                foreach (var pictureBelongingToScene in GetPicturesAssignedToSceneTheSoundBelongsTo(sound))
                {
                    if (!picturesAlreadyReturned.Contains(pictureBelongingToScene.Id))
                    {
                        picturesAlreadyReturned.Add(pictureBelongingToScene.Id);
                        yield return pictureBelongingToScene;
                    }
                }
            }
        }

        private IEnumerable<ObservablePicture> GetPicturesAssignedToCustomDirectionalSounds(ObservableScene scene)
        {
            return GetAllCustomDirectionalSounds(scene)
                .Where(customSound => ShouldReturnPicture(customSound.Picture))
                .Select(customSound => customSound.Picture);
        }

        private IEnumerable<ObservableSound> GetAllCustomDirectionalSounds(ObservableScene scene)
        {
            return scene.Sounds.Where(soundInScene => !soundInScene.Sound.IsPreset).Select(soundInScene => soundInScene.Sound);
        }

        private IEnumerable<ObservableSound> GetAllPresetDirectionalSounds(ObservableScene scene)
        {
            return scene.Sounds.Where(soundInScene => soundInScene.Sound.IsPreset).Select(soundInScene => soundInScene.Sound);
        }

        private IEnumerable<ObservablePicture> GetPicturesAssignedToScenesTheBackgroundSoundBelongsTo(ObservableScene scene)
        {
            // Without a background object there is nothing to match, so this step yields nothing.
            if (scene.Background?.Background == null)
            {
                yield break;
            }

            var backgroundPictures = allScenes.Where(sc => sc.Background?.Background?.Id == scene.Background.Background.Id && sc.Picture != null)
                                              .Select(sc => sc.Picture);
            foreach (var pictureBelongingToScene in backgroundPictures)
            {
                if (!picturesAlreadyReturned.Contains(pictureBelongingToScene.Id))
                {
                    picturesAlreadyReturned.Add(pictureBelongingToScene.Id);
                    yield return pictureBelongingToScene;
                }
            }
        }

        private IEnumerable<ObservablePicture> GetPicturesAssignedToScenesTheSoundFromTheBackgroundSoundBelongsTo(ObservableScene scene)
        {
            var backgroundSound = GetTheBackgroundSound(scene);
            if (backgroundSound == null)
            {
                return Enumerable.Empty<ObservablePicture>();
            }

            return GetPicturesAssignedToScenesTheSoundBelongsTo(backgroundSound);
        }

        private IEnumerable<ObservablePicture> GetPicturesAssignedToScenesTheSoundBelongsTo(ObservableSound sound)
        {
            foreach (var pic in GetPicturesAssignedToSceneTheSoundBelongsTo(sound))
            {
                if (!picturesAlreadyReturned.Contains(pic.Id))
                {
                    picturesAlreadyReturned.Add(pic.Id);
                    yield return pic;
                }
            }
        }

        private IEnumerable<ObservablePicture> GetFillingPictures(IEnumerable<ObservablePicture> allPictures)
        {
            foreach (var pic in allPictures)
            {
                if (pic.IsFiller && !picturesAlreadyReturned.Contains(pic.Id))
                {
                    picturesAlreadyReturned.Add(pic.Id);
                    yield return pic;
                }
            }
        }

        private IEnumerable<ObservablePicture> GetAllPicturesNotYetReturned(IEnumerable<ObservablePicture> allPictures)
        {
            return allPictures.Where(picture => !picturesAlreadyReturned.Contains(picture.Id));
        }

        // Null gives false, an unseen id is recorded and gives true, and a seen id gives false.
        // Because it changes the set, two calls with the same picture return true and then false.
        private bool ShouldReturnPicture(ObservablePicture picture)
        {
            if (picture != null && !picturesAlreadyReturned.Contains(picture.Id))
            {
                picturesAlreadyReturned.Add(picture.Id);
                return true;
            }

            return false;
        }

        private void CleanUp()
        {
            picturesAlreadyReturned.Clear();
            allScenes = null;
        }

        // Matches scenes with a Sounds entry whose Sound equals the given one by ==, skipping
        // scenes without a picture. The results are not deduplicated here; the callers do that.
        private IEnumerable<ObservablePicture> GetPicturesAssignedToSceneTheSoundBelongsTo(ObservableSound sound)
        {
            return allScenes.Where(sc => sc.Sounds.Any(x => x.Sound == sound) && sc.Picture != null)
                            .Select(sc => sc.Picture);
        }
    }
}
