/*
 * Adds sounds to scenes under a unique title and within the scene's sound limit. It also finds
 * every scene that uses a sound, merging stored scenes with scenes currently open for editing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Models;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Helpers;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Dialogs;
using Syrora.SoundStudio.UI.Services;

namespace Syrora.SoundStudio.UI.Logic
{
    [Component(Lifecycle.Singleton, Ownership.Internal)]
    public class SceneLogic : ISceneLogic
    {
        private static readonly Logger<SceneLogic> Logger = new NLogLogger<SceneLogic>();

        private readonly ISceneDialogFactory dialogs;
        private readonly IUniqueTitleLogic logic;
        private readonly IEditedScenesManager manager;
        private readonly IUnifiedDataRepository dataRepository;
        private readonly IUserTrackingInfo userInfo;

        public SceneLogic(
            ISceneDialogFactory dialogs,
            IUniqueTitleLogic logic,
            IEditedScenesManager manager,
            IUnifiedDataRepository dataRepository,
            IUserTrackingInfo userInfo)
        {
            this.dialogs = dialogs;
            this.logic = logic;
            this.manager = manager;
            this.dataRepository = dataRepository;
            this.userInfo = userInfo;
        }

        public bool TryAddSoundToScene(ObservableScene scene, ObservableSoundInScene sound)
        {
            Validate.ArgumentIsNotNull(scene, nameof(scene), "Scene has to be initialized!");
            Validate.ArgumentIsNotNull(scene.Sounds, nameof(scene.Sounds), "Scene sounds have to be initialized!");

            // The title is made unique before the limit check, so the sound's title changes even
            // when the add is rejected.
            sound.Title = this.logic.GetUnique(sound.Title, scene.Sounds);

            if (scene.IsSoundNumberLimitExceeded(sound))
            {
                // The dialog's result is not used; the sound is left out and false is returned.
                this.dialogs.ShowSoundsNumberExceededDialog(10);
                Logger.TraceUser(this.userInfo.UserId, "TryAddSoundToScene", "Limit exceeded", "UserActivity");
                return false;
            }

            scene.Sounds.Add(sound);
            Logger.TraceUser(this.userInfo.UserId, "TryAddSoundToScene", "Success", "UserActivity");
            return true;
        }

        public IEnumerable<ObservableScene> GetScenesUsedBySound(Guid soundId)
        {
            // The query is materialized once so the id list can be checked repeatedly without
            // re-querying the repository.
            var repositoryScenes = this.dataRepository.Scenes.GetScenesUsingSound(soundId).ToArray();
            var repositorySceneIds = repositoryScenes.Select(s => s.Id).ToArray();

            // An edited scene whose id is already in the repository result is skipped, so it
            // appears once, in its stored form. For example, if the repository returns A and the
            // manager holds A and B, with B containing the sound, the result is stored A followed
            // by edited B.
            return repositoryScenes.Concat(this.manager.Scenes
                    .Where(s => !repositorySceneIds.Any(id => s.Id == id))
                    .Where(x => x.Scene.Sounds.Any(s => s.SoundId == soundId))
                    .Select(x => x.Scene));
        }
    }
}
