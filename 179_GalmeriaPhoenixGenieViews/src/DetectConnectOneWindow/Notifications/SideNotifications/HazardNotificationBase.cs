/*
 * Common base for info-level hazard notices. It holds lazily resolved clinical data, fitting and
 * hazard validator services for subclasses. It shows a notice only for supported, uncorrupted,
 * non-legacy instruments that pass the subclass's hazard check.
 */
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    public abstract class HazardNotificationBase : OneWindowNotificationBase
    {
        protected Lazy<IClinicalDataManager> ClinicalDataManager { get; }

        protected Lazy<IFittingSupport> FittingSupport { get; }

        protected Lazy<IInstrumentHazardsWarningValidator> HazardsValidator { get; }

        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Info;

        protected HazardNotificationBase(Lazy<IClinicalDataManager> clinicalDataManager, Lazy<IFittingSupport> fittingSupport, Lazy<IInstrumentHazardsWarningValidator> hazardsValidator)
        {
            ClinicalDataManager = clinicalDataManager;
            FittingSupport = fittingSupport;
            HazardsValidator = hazardsValidator;
        }

        public override bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments,
            ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            // The && chain short-circuits, so HazardApplies, and the lazy services it resolves,
            // run only after the three data checks pass; legacy or corrupted instruments never
            // reach the validator.
            return instrumentData.IsSupported && !instrumentData.HasCorruptedData && !instrumentData.IsLegacy && HazardApplies(instrumentData);
        }

        /// <summary>
        /// Subclasses decide from the instrument alone; the selection, the detected list and the
        /// conflicts are not passed down.
        /// </summary>
        protected abstract bool HazardApplies(IInstrumentData instrumentData);
    }
}
