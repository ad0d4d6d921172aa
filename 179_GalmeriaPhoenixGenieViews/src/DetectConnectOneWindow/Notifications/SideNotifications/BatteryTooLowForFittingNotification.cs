/*
 * Error notification for an instrument whose battery is too low for fitting, shown only when the
 * condition catalog does not report fitting in the charger as supported for it. It pairs with the
 * charger-supported notification, which tests the same condition with the opposite result, so for
 * one catalog answer only one of them applies.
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
    /// Notification for battery too low for fitting.
    /// </summary>
    [Export(typeof(IOneWindowNotification))]
    public class BatteryTooLowForFittingNotification : OneWindowNotificationBase
    {
        /// <summary>
        /// Resolved lazily, on the first instrument found with a low battery.
        /// </summary>
        private readonly Lazy<IConditionCatalog> conditionCatalog;

        /// <inheritdoc />
        public override string Key => "String.ConnectDetect.Status.BatteryTooLowForFitting";

        /// <inheritdoc />
        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Error;

        /// <summary>
        /// Initializes a new instance of the <see cref="BatteryTooLowForFittingNotification"/> class.
        /// </summary>
        /// <param name="conditionCatalog">Condition catalog.</param>
        [ImportingConstructor]
        public BatteryTooLowForFittingNotification(Lazy<IConditionCatalog> conditionCatalog)
        {
            this.conditionCatalog = conditionCatalog;
        }

        /// <inheritdoc />
        public override bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments, ReadOnlySideable<ConnectConflictType[]?> connectionConflicts)
        {
            // A battery that is fine ends the check before the catalog is touched.
            if (!instrumentData.IsBatteryLevelTooLowForFitting)
            {
                return false;
            }

            // Negated condition: a low battery plus IsTrue returning false gives true, so this
            // message replaces the charger variant.
            return !this.conditionCatalog.Value.IsTrue("IsFittingInTheChargerSupported", instrumentData.InstrumentKey);
        }
    }
}
