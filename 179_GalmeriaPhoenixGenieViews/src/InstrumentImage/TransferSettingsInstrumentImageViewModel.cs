using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using System;

namespace Galmeria.Phoenix.GenieViews.InstrumentImage
{
    /// <summary>
    /// View model for the transfer settings instrument image view.
    /// </summary>
    [Export(typeof(TransferSettingsInstrumentImageViewModel), IsSingleton = false)]
    internal class TransferSettingsInstrumentImageViewModel : InstrumentImageViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TransferSettingsInstrumentImageViewModel"/> class.
        /// </summary>
        /// <param name="instrumentSelectionManager">The instrument selection manager.</param>
        /// <param name="imageManager">The image manager.</param>
        /// <param name="applicationStatusController">The application status controller.</param>
        /// <param name="connectedSidesInfo">The connected sides informant.</param>
        /// <param name="crosSupport">The CROS support.</param>
        /// <param name="temporarySessionManager">The temporary session manager.</param>
        /// <param name="viewModelSupport">The view model support.</param>
        [ImportingConstructor]
        public TransferSettingsInstrumentImageViewModel(Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
                                                        Lazy<IInstrumentImageManager> imageManager,
                                                        Lazy<IApplicationStatusController> applicationStatusController,
                                                        Lazy<IKnowConnectedSides> connectedSidesInfo,
                                                        Lazy<ICROSSupport> crosSupport,
                                                        Lazy<ITemporarySessionManager> temporarySessionManager,
                                                        IViewModelSupport viewModelSupport)
            : base(instrumentSelectionManager, imageManager, applicationStatusController, connectedSidesInfo, crosSupport, temporarySessionManager, viewModelSupport)
        {
        }

        /// <summary>
        /// Updates the instrument image.
        /// </summary>
        /// <param name="sessionId">The session identifier to use when modyfing image</param>
        protected override void UpdateInstrumentImage(string sessionId)
        {
            // Get image
            Image = ImageManager.Value.GetSessionInstrumentImage(sessionId, Side, null);
        }
    }
}
