/*
 * Registers the beep indicators view and the spoken notification upload dialog in their regions,
 * and keeps the spoken notification package manager in step with the session. Initialize
 * subscribes two UI-thread handlers. A selection change always rereads the package information. A
 * change in connected sides, when the spoken notification feature is on, rereads after a gained
 * connection and then clears conflict messages for each side that dropped out.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.BusinessTierFacade.Verification;
// using Galmeria.Phoenix.Application.BusinessTierFacadeInterface.Verification;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
// using Galmeria.Phoenix.Configuration.Contracts;
using Galmeria.Phoenix.Composition;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.Beeps
{
    /// <summary>
    /// Generic over the view model, so each concrete subclass chooses which
    /// AudibleIndicatorsViewModel type is bound to AudibleIndicatorsView.
    /// </summary>
    public abstract class AudibleIndicatorsModule<TViewModel> : Module where TViewModel : AudibleIndicatorsViewModel
    {
        private readonly ISpokenNotificationDduPackageManager spokenNotificationDduPackageManager;

        [ImportingConstructor]
        protected AudibleIndicatorsModule(IModuleSupport moduleSupport, ISpokenNotificationDduPackageManager spokenNotificationDduPackageManager)
            : base(moduleSupport)
        {
            this.spokenNotificationDduPackageManager = spokenNotificationDduPackageManager;
        }

        public override void Initialize()
        {
            this.RegisterViewFactory<AudibleIndicatorsView, TViewModel>("AudibleIndicatorsView", "MainRegion");
            this.RegisterViewFactory<UploadSpokenNotificationDialog, UploadSpokenNotificationViewModel>("UploadSpokenNotificationDialog", "ModalDialogRegion");
            this.SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectDetectStateChanged, EventThread.UIThread);
            this.SubscribeToEvent<SelectionChangedEvent>(OnSelectionChangedEvent, EventThread.UIThread);
        }

        private void OnSelectionChangedEvent(SelectionChangedEvent selectionChanged)
        {
            // Unlike the connection handler, this read does not check the feature toggle.
            spokenNotificationDduPackageManager.ReadSpokenNotificationPackageInformation(selectionChanged.FittingSessionId);
        }

        private void OnConnectDetectStateChanged(ConnectedSidesChangedEvent connectedSidesChanged)
        {
            // When the feature is off, neither the read nor the clearing below happens.
            if (!IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.AppStateSpokenNotification))
            {
                return;
            }

            if (connectedSidesChanged.GainedConnection())
            {
                spokenNotificationDduPackageManager.ReadSpokenNotificationPackageInformation(connectedSidesChanged.FittingSessionId);
            }

            // Runs after any read, and also when no connection was gained. If no side dropped out,
            // nothing is cleared.
            GetDisconnectedSides(connectedSidesChanged).ForEach(side => spokenNotificationDduPackageManager.ClearConflictSpoNoNotificationCenterMessages(connectedSidesChanged.FittingSessionId, side));
        }

        private static IEnumerable<StrictSide> GetDisconnectedSides(ConnectedSidesChangedEvent connectedSidesChanged)
        {
            // An empty NewSides means every old side went away, so OldSides is returned as is.
            if (!connectedSidesChanged.NewSides.Any())
            {
                return connectedSidesChanged.OldSides;
            }
            // Example: old sides A and B with new side A gives just B. Because Except is a set
            // operation, it also drops repeated sides.
            return connectedSidesChanged.OldSides.Except(connectedSidesChanged.NewSides);
        }
    }
}
