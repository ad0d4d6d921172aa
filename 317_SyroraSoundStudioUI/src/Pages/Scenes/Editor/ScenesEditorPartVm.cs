/*
 * View model for the scenes editor part: it exposes an edited-scenes manager's scene list, a copy
 * of that list without placeholder scenes, and the manager's current scene, and turns tab-close,
 * tab-select and add-scene actions into manager calls. Between OnOpen and OnClose it forwards
 * every PropertyChanged the manager raises under the same property name, so bindings to
 * CurrentScene and Scenes refresh when the manager changes them. Closing a dirty tab goes through
 * a confirmation dialog before the scene is removed.
 */
namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Syrora.SoundStudio.Data.Observables;
    using Syrora.SoundStudio.Logging;
    using Syrora.SoundStudio.Localization;
    using Syrora.SoundStudio.Registration;
    using Syrora.SoundStudio.UI.Dialogs;
    using Syrora.SoundStudio.UI.Infrastructure;
    using Syrora.SoundStudio.UI.Pages.Scenes.Editor.SoundLibrary;
    using Syrora.SoundStudio.UI.Services;
    using ReactiveUI;

    [Component(Lifecycle.Transient)]
    public sealed class ScenesEditorPartVm : LifetimeAwareViewModel
    {
		private static readonly Logger<ScenesEditorPartVm> Log = new NLogLogger<ScenesEditorPartVm>();

        private readonly ISceneDialogFactory dialogs;
        private readonly IEditedScenesManager manager;
        private readonly IReactiveDerivedList<ISceneEditorVm> realScenes;

        public ScenesEditorPartVm(
            ISceneDialogFactory dialogs, 
            IEditedScenesManager manager,
            SoundLibraryVm libraryVm)
        {
            this.dialogs = dialogs;
            this.manager = manager;
            this.SoundLibrary = libraryVm;

            // OnCloseTab ignores a null parameter, so the command can be run with no tab selected.
            this.CloseTabCommand = new RelayCommand<ISceneEditorVm>(async x => await this.OnCloseTab(x));
            // Combines Activate with BringToFront, while the CurrentScene setter only activates.
            this.GoToSceneCommand = new RelayCommand<ISceneEditorVm>(x => this.manager.Edit(x?.Scene, SceneEditOptions.Activate | SceneEditOptions.BringToFront));
            this.AddSceneCommand = new RelayCommand(this.AddScene);

            // The identity selector keeps the same editor instances, and the filter drops
            // placeholders, so RealScenes lists only real scenes in the manager's order.
            this.realScenes = this.manager.Scenes.CreateDerivedCollection(
                x => x,
                filter: x => !x.IsPlaceholder);
        }

        public System.Windows.Input.ICommand CloseTabCommand { get; private set; }

        public ISceneEditorVm CurrentScene
        {
            get { return this.manager.CurrentScene; }
            // The value is not stored here; the getter reads the manager's current scene back, so
            // what is read after a set depends on what Edit did.
            set { this.manager.Edit(value?.Scene, SceneEditOptions.Activate); }
        }

        public SoundLibraryVm SoundLibrary { get; }
        
        public System.Collections.Generic.IEnumerable<ISceneEditorVm> Scenes
        {
            get { return this.manager.Scenes; }
        }

        public System.Collections.Generic.IEnumerable<ISceneEditorVm> RealScenes
        {
            get { return this.realScenes; }
        }

        public System.Windows.Input.ICommand GoToSceneCommand { get; private set; }

        public System.Windows.Input.ICommand AddSceneCommand { get; }

        public override void OnOpen()
        {
            base.OnOpen();

            // Subscribed before EditNewScene so that changes raised while the new scene is created
            // are forwarded too.
            this.manager.PropertyChanged += this.OnManagerPropertyChanged;

            // Opens a fresh scene so the part does not open with no scene to edit.
            if (this.manager.IsEmpty)
            {
                this.manager.EditNewScene(SceneEditOptions.Activate);
            }

            // Raised explicitly so bindings pick up the current scene even when the manager raised
            // nothing during opening.
            this.RaisePropertyChanged(nameof(this.CurrentScene));

            this.SoundLibrary.OnOpen();
        }

        public override void OnClose()
        {
            this.SoundLibrary.OnClose();
            this.SoundLibrary.StopAnyPlayingSound();
            // Mirrors the subscription in OnOpen; without it a closed part would keep forwarding
            // manager events and stay referenced by the manager.
            this.manager.PropertyChanged -= this.OnManagerPropertyChanged;
            base.OnClose();
        }

        /// <summary>
        /// Preset scenes get the save-as-new text. OK removes the tab only when SaveScene returns
        /// true, so a failed or declined save keeps the tab open. Ignore reloads the editor to
        /// discard its edits, then removes it. Any other result leaves the tab as it was.
        /// </summary>
        private async Task OnCloseDirtyTab(ISceneEditorVm sceneEditor)
        {
            string message = sceneEditor.IsPreset ?
                ScenesResources.Current.ScenesEditorPartSaveModifiedSceneAsNewText.Value : 
                ScenesResources.Current.ScenesEditorPartSaveModifiedSceneText.Value;

            var result = await this.dialogs.ShowCloseSceneDialog(message);
            switch (result)
            {
                case DialogResult.OK:
                    if (await sceneEditor.SaveScene(withWarning: true))
                    {
                        this.manager.Remove(sceneEditor.Scene);
                    }
                    break;

                case DialogResult.Ignore:
                    sceneEditor.Reload();
                    this.manager.Remove(sceneEditor.Scene);
                    break;
            }
        }

        private async Task OnCloseTab(ISceneEditorVm sceneEditor)
        {
            if (sceneEditor == null)
            {
                return;
            }

            Log.Debug(
                nameof(this.OnCloseTab),
                $"Closing '{sceneEditor.Title}'");

            // A clean editor is removed with no dialog.
            if (sceneEditor.IsDirty)
            {
                await this.OnCloseDirtyTab(sceneEditor);
            }
            else
            {
                this.manager.Remove(sceneEditor.Scene);
            }
        }

        private void AddScene()
        {
            this.manager.EditNewScene(SceneEditOptions.Activate);
        }

        private void OnManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(e.PropertyName);
        }
    }
}
