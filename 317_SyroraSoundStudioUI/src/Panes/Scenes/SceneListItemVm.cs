using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure;
using Syrora.SoundStudio.UI.Infrastructure.Navigation;
using Syrora.SoundStudio.UI.Pages.Scenes;
using Syrora.SoundStudio.UI.Services;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Panes.Scenes
{
    /// <summary>
    /// Represents scene item in list of scenes.
    /// </summary>
    [Component]
    [System.Diagnostics.DebuggerDisplay("Title = {Scene.Title.Value}, Id = {Scene.Id}")]
    public class SceneListItemVm : ViewModel
    {
        private readonly IEditedScenesManager manager;
        private readonly INavigationService navigation;
        private readonly IPlayerRemoteControl player;
        
        private readonly ObservableAsPropertyHelper<bool> isPlayingPropertyHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneListItemVm"/> class.
        /// </summary>
        /// <param name="scene">Observable scene instance associated with the new view model.</param>
        /// <param name="manager">Edited scenes manager.</param>
        /// <param name="navigation">Navigation service.</param>
        /// <param name="player">Player remote control interface.</param>
        /// <param name="scenePicturesLogic">Scene pictures logic implementation.</param>
        public SceneListItemVm(ObservableScene scene, IEditedScenesManager manager, INavigationService navigation, IPlayerRemoteControl player, IScenePicturesLogic scenePicturesLogic)
        {
            this.manager = manager;
            this.navigation = navigation;
            this.Scene = scene;
            this.player = player;

            // Both commands take the scene as a command parameter rather than using Scene, so the
            // view must pass the scene when binding.
            this.PlayerPlaybackToggleCommand = new RelayCommand<ObservableScene>(this.OnPlayerPlaybackToggleCommand);
            this.GoToSceneCommand = new RelayCommand<ObservableScene>(this.OnGoToSceneCommand);

            // A scene without a picture passes a null URI; what image comes back is decided by the
            // pictures logic.
            this.Image = scenePicturesLogic.GetImageSourceFromPictureUri(scene.Picture?.ThumbnailResourceUri);

            // Playing is true only when this scene reports playback and the player's current scene
            // has the same Id. For example, scene 7 playing while the player holds scene 3 yields
            // false. A null current scene never matches.
            this.WhenAnyValue(vm => vm.Scene.IsPlaying, vm => vm.player.CurrentScene, (isPlaying, currentScene) => scene.Id == currentScene?.Id && isPlaying)
                .ToProperty(this, vm => vm.IsPlaying, out this.isPlayingPropertyHelper);
        }

        /// <summary>
        /// Factory for scene view models.
        /// </summary>
        /// <param name="scene">Observable scene instance associated with the new view model.</param>
        /// <returns>Instance of scene list item view model.</returns>
        public delegate SceneListItemVm Factory(ObservableScene scene);

        /// <summary>
        /// Gets image of scene.
        /// </summary>
        public ILocalized<System.Windows.Media.ImageSource> Image { get; }

        /// <summary>
        /// Gets the command responsible for navigation to the given scene.
        /// </summary>
        public RelayCommand<ObservableScene> GoToSceneCommand { get; }

        /// <summary>
        /// Gets the command responsible for toggling player playback.
        /// </summary>
        public RelayCommand<ObservableScene> PlayerPlaybackToggleCommand { get; }

        /// <summary>
        /// Gets observable scene.
        /// </summary>
        public ObservableScene Scene { get; }

        /// <summary>
        /// Gets a value indicating whether <see cref="Scene"/> is playing.
        /// </summary>
        public bool IsPlaying => this.isPlayingPropertyHelper.Value;

        /// <summary>
        /// async void is required by the command delegate, so an exception thrown after the await
        /// is not returned to the caller.
        /// </summary>
        private async void OnGoToSceneCommand(ObservableScene scene)
        {
            // The scene is activated in the manager and sound stopped before navigating, so the
            // editor page opens on this scene in silence.
            this.manager.Edit(scene, SceneEditOptions.Activate);
            this.player.StopSound();

            var navigationResult = await this.navigation.NavigateToPage<ScenesPageVm>();
            // IsEditor is set only after navigation succeeds; on failure the page view model is
            // left untouched.
            if (navigationResult.Succeded)
            {
                ((ScenesPageVm)navigationResult.NewViewModel).IsEditor = true;
            }
        }

        private void OnPlayerPlaybackToggleCommand(ObservableScene scene)
        {
            // Stopping waits for the current sound to finish instead of cutting it off; starting
            // goes through the manager so that the scene is activated before it plays.
            if (this.IsPlaying)
            {
                this.player.StopScene(informGenie: true);
            }
            else
            {
                this.manager.Edit(scene, SceneEditOptions.Activate | SceneEditOptions.Play);
            }
        }
    }
}
