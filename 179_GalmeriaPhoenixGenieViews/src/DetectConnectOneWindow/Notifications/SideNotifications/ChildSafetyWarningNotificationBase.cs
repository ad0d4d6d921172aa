using System;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    /// <summary>
    /// Notification for child safety warning.
    /// </summary>
    public abstract class ChildSafetyWarningNotificationBase : HazardNotificationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChildSafetyWarningNotificationBase"/> class.
        /// </summary>
        /// <param name="clinicalDataManager">Clinical data manager.</param>
        /// <param name="fittingSupport">Fitting support.</param>
        /// <param name="hazardsValidator">Hazards validator.</param>
        [ImportingConstructor]
        public ChildSafetyWarningNotificationBase(Lazy<IClinicalDataManager> clinicalDataManager, Lazy<IFittingSupport> fittingSupport, Lazy<IInstrumentHazardsWarningValidator> hazardsValidator)
            : base(clinicalDataManager, fittingSupport, hazardsValidator)
        {
        }

        /// <inheritdoc/>
        protected override bool HazardApplies(IInstrumentData instrumentData)
        {
            // Whether child safety applies is taken from the current fitting session, not from the
            // instrument.
            bool childSafetyIsApplicable = this.ClinicalDataManager.Value.IsChildSafetyApplicable(this.FittingSupport.Value.SessionId);
            // Checks only this one instrument's key, so each side is judged on its own.
            return this.HazardsValidator.Value.IsChildSafetyHazard(new[] { instrumentData.InstrumentKey }, childSafetyIsApplicable, hasCros: false); // the validator names its third parameter hasCros (one instrument judged alone: no CROS)
        }
    }
}
