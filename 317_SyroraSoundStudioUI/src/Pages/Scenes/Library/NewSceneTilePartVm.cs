/*
 * Tile view model whose command starts a new scene. It registers the scene with the edited scenes
 * manager, navigates to the scenes page and switches that page into editor mode.
 */
using System;
using System.Windows.Input;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.UI.Infrastructure.Navigation;
using Syrora.SoundStudio.UI.Pages.Scenes.Editor;
using Syrora.SoundStudio.UI.Services;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Library
{
    [Component(Lifecycle.Transient, Ownership.External)]
    public sealed class NewSceneTilePartVm : ISceneTilePartVm
    {
        private readonly INavigationService navigationService;
        private readonly IEditedScenesManager editedSceneManager;
        private readonly RelayCommand newSceneCommand;

        public NewSceneTilePartVm(INavigationService navigationService, IEditedScenesManager editedSceneManager)
        {
            this.navigationService = navigationService;
            this.editedSceneManager = editedSceneManager;
            newSceneCommand = new RelayCommand(OnNewSceneCommand);
        }

        public ICommand NewSceneCommand { get { return newSceneCommand; } }

        /// <summary>
        /// The scene is registered as activated before navigation, so the editor has it when
        /// opened. Setting IsEditor on the returned page closes its library part and opens its
        /// editor. On failed navigation, the new scene stays registered and no mode is set.
        /// </summary>
        private async void OnNewSceneCommand()
        {
            editedSceneManager.EditNewScene(SceneEditOptions.Activate);
            var navigationResult = await navigationService.NavigateToPage<ScenesPageVm>();
            if (navigationResult.Succeded)
            {
                ((ScenesPageVm)navigationResult.NewViewModel).IsEditor = true;
            }
        }

        /// <summary>
        /// Parameterless factory delegate type that yields a NewSceneTilePartVm.
        /// </summary>
        public delegate NewSceneTilePartVm Factory();
    }
}
