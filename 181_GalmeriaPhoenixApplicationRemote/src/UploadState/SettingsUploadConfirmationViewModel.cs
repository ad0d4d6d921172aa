/*
 * Confirmation dialog for settings upload, created fresh for each request. It listens for
 * upload-state changes from the upload module and closes itself as soon as an upload is no longer
 * possible.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UploadState
{
    [Export(typeof(SettingsUploadConfirmationViewModel), IsSingleton = false)]
    public class SettingsUploadConfirmationViewModel : ConfirmationDialogViewModelBase
    {
        [ImportingConstructor]
        public SettingsUploadConfirmationViewModel(IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
        }

        protected override void SubscribeToEvents()
        {
            SubscribeToEvent<RemoteAssistanceUploadStateChangedEvent>(OnRemoteAssistanceUploadStateChangedEvent, EventThread.PublisherThread);
        }

        private void OnRemoteAssistanceUploadStateChangedEvent(RemoteAssistanceUploadStateChangedEvent obj)
        {
            // Only a false value closes the dialog; a change back to true leaves it open.
            if (!obj.CanExecuteUpload)
            {
                Close();
            }
        }
    }
}
