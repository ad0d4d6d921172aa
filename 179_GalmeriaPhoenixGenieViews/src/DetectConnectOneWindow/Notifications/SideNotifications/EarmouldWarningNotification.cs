/*
 * Shows an info-level hazard notice when the hazards validator reports an earmould hazard for the
 * detected instrument. The check takes into account whether child safety applies to the current
 * fitting session. The base class runs it only for supported, uncorrupted, non-legacy instruments.
 */
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    [Export(typeof(IOneWindowNotification))]
    public class EarmouldWarningNotification : HazardNotificationBase
    {
        public override string Key => "String.InstrumentSelection.Warning.Earmould";

        [ImportingConstructor]
        public EarmouldWarningNotification(Lazy<IClinicalDataManager> clinicalDataManager, Lazy<IFittingSupport> fittingSupport, Lazy<IInstrumentHazardsWarningValidator> hazardsValidator)
            : base(clinicalDataManager, fittingSupport, hazardsValidator)
        {
        }

        protected override bool HazardApplies(IInstrumentData instrumentData)
        {
            bool isChildSafetyApplicable = ClinicalDataManager.Value.IsChildSafetyApplicable(FittingSupport.Value.SessionId);
            // The validator takes a collection, so the single instrument key is wrapped in a
            // one-element collection.
            return HazardsValidator.Value.IsEarmouldHazard([instrumentData.InstrumentKey], isChildSafetyApplicable);
        }
    }
}
