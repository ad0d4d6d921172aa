/*
 * Exposes playback control as a WCF service, passing each request to the injected player and
 * turning each failure into a typed fault that the contract declares. PauseCurrent and PlayCurrent
 * follow the same order: check that the player dependency is set, check that a current scene
 * exists, return early if the scene is already in the requested state, and only then call the
 * player. Any exception from the player is logged and sent to the client as
 * InternalProcessingError. PlayScene first looks up the id in the repository and raises
 * InvalidSceneId when nothing is found. The component is registered as a singleton, so its
 * dependencies are shared across calls.
 */
namespace Syrora.SoundStudio.Communication
{
    using System;
    using System.ServiceModel;
    using Syrora.SoundStudio.Communication.FaultContracts;
    using Syrora.SoundStudio.Data;
    using Syrora.SoundStudio.Data.Observables;
    using Syrora.SoundStudio.Logging;
    using Syrora.SoundStudio.Logic.Contracts;
    using Syrora.SoundStudio.Registration;

    /// <summary>
    /// This is a component responsible for remote control of SoundStudio playback.
    /// </summary>
    [Component(Lifecycle.Singleton, Ownership.Internal)]
    public class SoundStudioRemoteControl : ISoundStudioRemoteControl
    {
        /// <summary>
        /// Static, so every instance shares one logger, tagged with this type.
        /// </summary>
        private static readonly Logger<SoundStudioRemoteControl> Log = new NLogLogger<SoundStudioRemoteControl>();
        private readonly IUnifiedDataRepository unifiedDataRepository;
        private readonly IPlayerRemoteControl player;

        /// <summary>
        /// Initializes a new instance of the <see cref="SoundStudioRemoteControl"/> class.
        /// </summary>
        /// <param name="player">The player.</param>
        /// <param name="unifiedDataRepository">The unifiedDataReppository.</param>
        public SoundStudioRemoteControl(IPlayerRemoteControl player, IUnifiedDataRepository unifiedDataRepository)
        {
            this.player = player;
            this.unifiedDataRepository = unifiedDataRepository;
        }

        /// <summary>
        /// Pauses the current scene.
        /// </summary>
        public void PauseCurrent()
        {
            Log.Debug(nameof(PauseCurrent));
            // A missing player is reported as InternalProcessingError, one of the faults the
            // contract lists for this operation.
            if (this.player == null)
            {
                Log.Debug(nameof(this.PauseCurrent), $"{nameof(this.player)} Dependency not specified.");
                throw new FaultException<InternalProcessingError>(new InternalProcessingError());
            }

            // A null scene becomes the NoCurrentScene fault, so the client can tell it apart from
            // an internal error.
            if (this.player.CurrentScene == null)
            {
                Log.Debug(nameof(this.PauseCurrent), $"No current scene.");
                throw new FaultException<NoCurrentScene>(new NoCurrentScene());
            }

            // Pausing a scene that is not playing does nothing and returns normally, so repeated
            // pause requests succeed without reaching the player.
            if (!this.player.CurrentScene.IsPlaying)
            {
                Log.Debug(nameof(this.PauseCurrent), $"Current scene is already paused");
                return;
            }

            try
            {
                this.player.PauseScene(true);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, $"Exception when trying to pause current scene");

                // Only the empty fault object reaches the client; the exception details stay in
                // the server log written just above.
                throw new FaultException<InternalProcessingError>(new InternalProcessingError());
            }
        }

        /// <summary>
        /// Plays the current scene.
        /// </summary>
        public void PlayCurrent()
        {
            Log.Debug(nameof(PlayCurrent));
            if (this.player == null)
            {
                Log.Debug(nameof(this.PlayCurrent), $"{nameof(this.player)} Dependency not specified.");
                throw new FaultException<InternalProcessingError>(new InternalProcessingError());
            }

            if (this.player.CurrentScene == null)
            {
                Log.Debug(nameof(this.PlayCurrent), $"No current scene.");
                throw new FaultException<NoCurrentScene>(new NoCurrentScene());
            }

            // Mirrors the pause check: a scene that is already playing returns without calling the
            // player.
            if (this.player.CurrentScene.IsPlaying)
            {
                Log.Debug(nameof(this.PlayCurrent), $"Current scene is already being played");
                return;
            }

            try
            {
                this.player.PlayScene(true);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, $"Exception when trying to start playing current scene");
                throw new FaultException<InternalProcessingError>(new InternalProcessingError());
            }
        }

        /// <summary>
        /// Plays a scene by id.
        /// </summary>
        /// <param name="sceneId">The scene id.</param>
        public void PlayScene(Guid sceneId)
        {
            Log.Debug(nameof(PlayScene), $"{nameof(sceneId)}: {sceneId}");
            // The scene is resolved by its Guid; a null result is the only case mapped to
            // InvalidSceneId.
            ObservableScene scene = this.unifiedDataRepository.Scenes.Get(sceneId);
            if (scene == null)
            {
                Log.Debug(nameof(this.PlayScene), $"Provided {nameof(sceneId)} = {sceneId} is invalid: scene doesn't exist");
                throw new FaultException<InvalidSceneId>(new InvalidSceneId());
            }

            try
            {
                // Unlike PlayCurrent, there is no check on whether something is already playing
                // before the player is asked to play this scene.
                this.player.PlayScene(scene, true);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, $"Exception when trying to play scene {sceneId}");
                throw new FaultException<InternalProcessingError>(new InternalProcessingError());
            }
        }
    }
}
