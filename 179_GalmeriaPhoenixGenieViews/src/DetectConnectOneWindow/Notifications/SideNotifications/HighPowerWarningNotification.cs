/*
 * Shows an info-level high power hazard notice when the hazards validator returns any warning
 * other than None for the instrument. The validator is given whether child safety applies in the
 * session and a receiver chosen by a feature toggle.
 */
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    [Export(typeof(IOneWindowNotification))]
    public class HighPowerWarningNotification : HazardNotificationBase
    {
        /// <summary>
        /// The toggle is queried on every HazardApplies call, so the setting in effect at check
        /// time picks the receiver source.
        /// </summary>
        private Lazy<IQueryFeatureTogglesConfiguration> featureToggles;

        public override string Key => "String.InstrumentSelection.Warning.HighPowerInstruments";

        [ImportingConstructor]
        public HighPowerWarningNotification(Lazy<IClinicalDataManager> clinicalDataManager, Lazy<IFittingSupport> fittingSupport, Lazy<IInstrumentHazardsWarningValidator> hazardsValidator,
            Lazy<IQueryFeatureTogglesConfiguration> featureToggles)
            : base(clinicalDataManager, fittingSupport, hazardsValidator)
        {
            this.featureToggles = featureToggles;
        }

        protected override bool HazardApplies(IInstrumentData instrumentData)
        {
            bool isChildSafetyApplicable = ClinicalDataManager.Value.IsChildSafetyApplicable(FittingSupport.Value.SessionId);
            bool useFittingLevelReceiver = featureToggles.Value.IsEnabled(FeatureName.UseFittingLevelReceiver);
            // With the fitting level receiver toggle on, the fitting level receiver's feature id
            // is passed; with it off, the instrument's receiver is passed. Every non-None warning
            // level leads to the same notice.
            return HazardsValidator.Value.HighPowerHazardWarning(instrumentData.InstrumentKey, isChildSafetyApplicable, useFittingLevelReceiver ? instrumentData.FittingLevelReceiver.FeatureId : instrumentData.Receiver) != HighPowerHazardWarning.None;
        }
    }
}
