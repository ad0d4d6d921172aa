/*
 * Keeps per-scene user history inside the HcpData object exposed by the repository: recently
 * played, saved and favourite scene references, each with a last-access time, plus a beam type per
 * scene. The update methods first check that the scene still exists in the repository and drop its
 * stale entry if not. Otherwise they refresh the timestamp of an existing entry or append a new
 * one. Changes stay in memory until Save writes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.Logic.Contracts;

namespace Syrora.SoundStudio.Logic
{
    [Component(Lifecycle.Singleton, Ownership.Internal)]
    internal sealed class HcpSettingsManager : IHcpSettingsManager
    {
        #region Fields

        /// <summary>
        /// Upper bound on RecentScenes; UpdateScenePlay evicts the oldest entry once an append
        /// takes the count past this.
        /// </summary>
        internal const int RecentScenesLimit = 16;

        private readonly IUnifiedDataRepository repository;

        #endregion

        public HcpSettingsManager(IUnifiedDataRepository repository)
        {
            this.repository = repository;
        }

        public Data.Observables.Hcp.ObservableHcpData HcpData => repository.HcpData;

        public void Save()
        {
            // Storing only when dirty skips the write after no-op calls. Resetting after the store
            // means an exception from StoreHcpData leaves the flag set, so a later Save retries.
            if (HcpData.IsDirty)
            {
                repository.StoreHcpData();
                HcpData.ResetIsDirty();
            }
        }

        public void UpdateScenePlay(ObservableScene scene)
        {
            var currentScene = HcpData.RecentScenes.FirstOrDefault(s => s.Scene.Id == scene.Id);
            // A scene deleted from the repository loses its recent entry here instead of being
            // re-added.
            if (repository.Scenes.Get(scene.Id) == null)
            {
                HcpData.RecentScenes.Remove(currentScene);
                return;
            }

            if (currentScene != null)
            {
                currentScene.LastAccessTime = DateTime.Now;
                return;
            }

            HcpData.RecentScenes.Add(new Data.Observables.Hcp.ObservableTimedSceneReference(scene));

            // An append takes the list to at most 17 entries, so one removal brings it back to 16.
            if (HcpData.RecentScenes.Count > RecentScenesLimit)
            {
                var minDateTime = HcpData.RecentScenes[0];

                // Linear scan for the smallest LastAccessTime; with equal times the
                // earliest-indexed entry wins because the comparison is strict.
                foreach (var sceneRef in HcpData.RecentScenes)
                {
                    if (sceneRef.LastAccessTime < minDateTime.LastAccessTime)
                    {
                        minDateTime = sceneRef;
                    }
                }

                HcpData.RecentScenes.Remove(minDateTime);
            }
        }

        public void UpdateSceneSave(ObservableScene scene)
        {
            var currentScene = HcpData.SavedScenes.FirstOrDefault(s => s.Scene.Id == scene.Id);

            // Saved scenes follow the same refresh-or-append rule as recent scenes, but the list
            // has no size limit.
            if (repository.Scenes.Get(scene.Id) == null)
            {
                HcpData.SavedScenes.Remove(currentScene);
                return;
            }

            if (currentScene != null)
            {
                currentScene.LastAccessTime = DateTime.Now;
                return;
            }

            HcpData.SavedScenes.Add(new Data.Observables.Hcp.ObservableTimedSceneReference(scene));
        }

        public void MarkAsFavourite(ObservableScene scene)
        {
            var currentScene = HcpData.FavoriteScenes.FirstOrDefault(s => s.Scene.Id == scene.Id);

            if (repository.Scenes.Get(scene.Id) == null)
            {
                HcpData.FavoriteScenes.Remove(currentScene);
                return;
            }

            if (currentScene != null)
            {
                currentScene.LastAccessTime = DateTime.Now;
                return;
            }

            HcpData.FavoriteScenes.Add(new Data.Observables.Hcp.ObservableTimedSceneReference(scene));
        }

        public void RemoveFromFavourites(ObservableScene scene)
        {
            // Removes only the first reference with this id.
            var currentScene = HcpData.FavoriteScenes.FirstOrDefault(s => s.Scene.Id == scene.Id);
            HcpData.FavoriteScenes.Remove(currentScene);
        }

        public void CleanSceneTimestamps(ObservableScene scene)
        {
            // Each list loses only its first reference to the scene.
            HcpData.FavoriteScenes.Remove(HcpData.FavoriteScenes.FirstOrDefault(s => s.Scene.Id == scene.Id));
            HcpData.SavedScenes.Remove(HcpData.SavedScenes.FirstOrDefault(s => s.Scene.Id == scene.Id));
            HcpData.RecentScenes.Remove(HcpData.RecentScenes.FirstOrDefault(s => s.Scene.Id == scene.Id));
            HcpData.BeamingSettings.Remove(HcpData.BeamingSettings.FirstOrDefault(s => s.Scene.Id == scene.Id));
        }

        public bool IsFavorite(ObservableScene scene)
        {
            return IsFavorite(scene.Id);
        }

        public BeamType GetBeamType(ObservableScene scene)
        {
            // A null scene and a scene with no stored setting both fall back to Cardioid.
            return scene == null ? BeamType.Cardioid : GetBeamType(scene.Id);
        }

        public void SetBeamType(ObservableScene scene, BeamType beamType)
        {
            // No repository existence check here, so a setting can be stored for any scene passed
            // in.
            var currentSetting = HcpData.BeamingSettings.FirstOrDefault(s => s.Scene.Id == scene.Id);
            if (currentSetting != null)
            {
                currentSetting.BeamType = beamType;
            }
            else
            {
                HcpData.BeamingSettings.Add(new Data.Observables.Hcp.ObservableSceneBeamSettings(scene, beamType));
            }
        }

        private bool IsFavorite(Guid id)
        {
            return HcpData.FavoriteScenes.Any(s => s.Scene.Id == id);
        }

        private BeamType GetBeamType(Guid id)
        {
            var setting = HcpData.BeamingSettings.FirstOrDefault(s => s.Scene.Id == id);
            return setting?.BeamType ?? BeamType.Cardioid;
        }
    }
}
