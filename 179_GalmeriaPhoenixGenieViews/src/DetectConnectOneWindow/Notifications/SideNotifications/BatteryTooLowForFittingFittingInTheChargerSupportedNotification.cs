/*
 * Error notification for an instrument whose battery is too low for fitting, shown only when the
 * condition catalog reports fitting in the charger as supported for that instrument. It mirrors
 * BatteryTooLowForFittingNotification: both test the same low-battery flag and the same catalog
 * condition with opposite results, so for a given catalog answer only one of the two applies.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    /// <summary>
    /// Notification for battery too low for fitting, fitting in the charger supported.
    /// </summary>
    [Export(typeof(IOneWindowNotification))]
    public class BatteryTooLowForFittingFittingInTheChargerSupportedNotification : OneWindowNotificationBase
    {
        /// <summary>
        /// Lazy, so the catalog is resolved only once some instrument actually has a low battery.
        /// </summary>
        private readonly Lazy<IConditionCatalog> conditionCatalog;

        /// <inheritdoc />
        public override string Key => "String.ConnectDetect.Status.BatteryTooLowForFitting.FittingInTheCharger";

        /// <inheritdoc />
        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Error;

        /// <summary>
        /// Initializes a new instance of the <see cref="BatteryTooLowForFittingFittingInTheChargerSupportedNotification"/> class.
        /// </summary>
        /// <param name="conditionCatalog">Condition catalog.</param>
        [ImportingConstructor]
        public BatteryTooLowForFittingFittingInTheChargerSupportedNotification(Lazy<IConditionCatalog> conditionCatalog)
        {
            this.conditionCatalog = conditionCatalog;
        }

        /// <inheritdoc />
        public override bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments, ReadOnlySideable<ConnectConflictType[]?> connectionConflicts)
        {
            // The battery check comes first, so the catalog is not queried for instruments whose
            // battery is fine.
            if (!instrumentData.IsBatteryLevelTooLowForFitting)
            {
                return false;
            }

            // The condition is looked up per instrument key, so the left and right instruments can
            // get different answers.
            return this.conditionCatalog.Value.IsTrue("IsFittingInTheChargerSupported", instrumentData.InstrumentKey);
        }
    }
}
