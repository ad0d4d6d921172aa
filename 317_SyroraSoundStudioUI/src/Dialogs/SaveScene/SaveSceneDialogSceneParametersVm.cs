/*
 * Holds an editable title and picture for a scene in the save dialog and checks the title through
 * IDataErrorInfo. The constructor copies the scene's current values. Edits stay in this object
 * until CopyParametersToScene writes them back. Validation requires a non-blank title that no
 * other stored scene uses, ignoring case.
 */
using System.ComponentModel;
using System.Linq;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Localization;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Dialogs.SaveScene
{
    public class SaveSceneDialogSceneParametersVm : ReactiveObject, IDataErrorInfo
    {
        private readonly IUnifiedDataRepository unifiedDataRepository;
        private readonly ObservableScene scene;
        private string title;
        private ObservablePicture scenePicture;

        public SaveSceneDialogSceneParametersVm(ObservableScene scene, IUnifiedDataRepository unifiedDataRepository)
        {
            this.scene = scene;
            this.Title = scene.Title.Value;
            this.ScenePicture = scene.Picture;
            this.unifiedDataRepository = unifiedDataRepository;
        }

        public ObservableScene Scene => this.scene;

        public string Title
        {
            get { return this.title; }
            set
            {
                this.title = value;
                this.RaisePropertyChanged(nameof(this.Title));
                // HasAnyErrors is derived from Title, so it is raised too and bindings re-evaluate
                // it on every edit.
                this.RaisePropertyChanged(nameof(this.HasAnyErrors));
            }
        }

        public ObservablePicture ScenePicture
        {
            get { return scenePicture; }
            set
            {
                this.scenePicture = value;
                this.RaisePropertyChanged(nameof(this.ScenePicture));
            }
        }

        public string Error => string.Empty;

        public bool HasAnyErrors => this[nameof(this.Title)] != null;

        /// <summary>
        /// Only Title is checked. Every other column, and a valid title, returns null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == nameof(this.Title))
                {
                    // A null or whitespace-only title trims to empty and gets the mandatory-title
                    // error.
                    var titleTrimmed = this.Title?.Trim() ?? string.Empty;

                    if (titleTrimmed == string.Empty)
                    {
                        return ScenesResources.Current.SaveScenePopupTitleMandatoryErrorText.Value;
                    }

                    titleTrimmed = titleTrimmed.ToLower();
                    // Titles are lowercased before comparing, so " rain " clashes with a stored
                    // "Rain". The scene's own entry is ignored unless the scene is a preset, so a
                    // preset saved under its own title is reported as already used.
                    if (this.unifiedDataRepository.Scenes.GetAll().Any(x => x.Title.Value.ToLower() == titleTrimmed && (x.Id != this.scene.Id || this.scene.IsPreset)))
                    {
                        return ScenesResources.Current.SaveScenePopupTitleAlreadyUsedErrorText.Value;
                    }
                }

                return null;
            }
        }

        public void CopyParametersToScene()
        {
            this.scene.Title.Value = this.Title;
            // Title is written as typed, without the trimming used in validation.
            this.scene.Picture = this.ScenePicture;
        }
    }
}
