/*
 * Dialog view model for saving a scene with a chosen picture. Picking a picture writes it into
 * SceneParameters, and the Save command is enabled only when the parameters have no errors or the
 * user opts to save anyway. OnOpen preselects the first picture and starts listening to
 * SceneParameters for HasAnyErrors changes. OnClose detaches that listener, so the two must stay
 * paired to avoid leaving the handler attached.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Registration;
using ReactiveUI;
using System.Windows.Forms;

namespace Syrora.SoundStudio.UI.Dialogs.SaveScene
{
    [Component(Lifecycle.Transient, Ownership.Internal)]
    public sealed class SaveSceneDialogVm : PictureSelectorBaseVm
    {
        private readonly RelayCommand saveSceneCommand;
        private readonly RelayCommand discardCommand;
        private bool enableSaveDespiteValidationErrors;

        public SaveSceneDialogVm(SaveSceneDialogSceneParametersVm sceneParameters, IScenePicturesLogic scenePicturesLogic)
            : base(sceneParameters?.Scene, scenePicturesLogic)
        {
            if (sceneParameters == null)
            {
                throw new ArgumentNullException(nameof(sceneParameters));
            }

            this.saveSceneCommand = new RelayCommand(SaveScene, CanSaveScene);
            this.discardCommand = new RelayCommand(this.Discard);

            this.SceneParameters = sceneParameters;
        }

        public SaveSceneDialogSceneParametersVm SceneParameters { get; }

        public override Controls.PictureSelectorTileVm SelectedPicture
        {
            get { return base.SelectedPicture; }
            set
            {
                // Skipping equal values avoids rewriting ScenePicture; setting null clears
                // SceneParameters.ScenePicture through the null-conditional.
                if (SelectedPicture != value)
                {
                    base.SelectedPicture = value;

                    SceneParameters.ScenePicture = SelectedPicture?.ScenePicture;
                }
            }
        }

        public ICommand SaveSceneCommand
        {
            get { return this.saveSceneCommand; }
        }

        public ICommand DiscardCommand
        {
            get { return this.discardCommand; }
        }

        public bool EnableSaveDespiteValidationErrors
        {
            get { return this.enableSaveDespiteValidationErrors; }
            set
            {
                this.enableSaveDespiteValidationErrors = value;

                // The Save button must re-query CanSaveScene, since this flag is part of its
                // condition; PropertyChanged is raised even when the value did not change.
                this.saveSceneCommand.RaiseCanExecuteChanged();
                this.RaisePropertyChanged();
            }
        }

        public override void OnOpen()
        {
            base.OnOpen();

            SelectedPicture = PicturesToChooseFrom.First();

            SceneParameters.PropertyChanged += OnSceneParametersPropertyChanged;
        }

        public override void OnClose()
        {
            SceneParameters.PropertyChanged -= OnSceneParametersPropertyChanged;

            base.OnClose();
        }

        private void SaveScene()
        {
            Result = DialogResult.OK;
            RequestClose(false, false);
        }

        private bool CanSaveScene()
        {
            // For example, with HasAnyErrors true the command is enabled only while
            // EnableSaveDespiteValidationErrors is true.
            return this.EnableSaveDespiteValidationErrors || !this.SceneParameters.HasAnyErrors;
        }

        private void Discard()
        {
            Result = DialogResult.Cancel;
            RequestClose(true, false);
        }

        private void OnSceneParametersPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only HasAnyErrors feeds CanSaveScene, so other property changes are ignored.
            if (e.PropertyName == nameof(this.SceneParameters.HasAnyErrors))
            {
                this.saveSceneCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
