/*
 * Dialog view model for picking one picture for a scene. The base class supplies the picture list
 * and the SelectedPicture property, and OnOpen preselects the first entry. The two commands set
 * Result to OK or Cancel before asking to close.
 */
using System.Linq;
using System.Windows.Input;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Registration;
using System.Windows.Forms;

namespace Syrora.SoundStudio.UI.Dialogs.ChooseImage
{
    [Component(Lifecycle.Transient, Ownership.Internal)]
    public sealed class ChooseImageDialogVm : PictureSelectorBaseVm
    {
        private readonly RelayCommand chooseImageCommand;
        private readonly RelayCommand cancelCommand;

        public ChooseImageDialogVm(ObservableScene sceneToChooseTheImageFor, IScenePicturesLogic scenePicturesLogic)
            : base(sceneToChooseTheImageFor, scenePicturesLogic)
        {
            this.chooseImageCommand = new RelayCommand(ChooseImage);
            this.cancelCommand = new RelayCommand(Cancel);
        }

        public ICommand ChooseImageCommand
        {
            get { return this.chooseImageCommand; }
        }

        public ICommand CancelCommand
        {
            get { return this.cancelCommand; }
        }

        public override void OnOpen()
        {
            base.OnOpen();
            // Preselects the first picture once the base has opened; First() throws
            // InvalidOperationException if PicturesToChooseFrom is empty at this point.
            SelectedPicture = PicturesToChooseFrom.First();
        }

        private void ChooseImage()
        {
            Result = DialogResult.OK;
            RequestClose(false, false);
        }

        private void Cancel()
        {
            Result = DialogResult.Cancel;
            // Besides the Result value, this differs from ChooseImage in the first argument passed
            // to RequestClose.
            RequestClose(true, false);
        }
    }
}
