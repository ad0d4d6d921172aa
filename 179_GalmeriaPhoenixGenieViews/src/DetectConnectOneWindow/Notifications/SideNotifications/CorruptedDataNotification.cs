/*
 * Warning notification shown for any instrument that reports corrupted data. It needs no injected
 * services and ignores the selection, the detected-instrument list and the conflicts, deciding
 * from the single instrument's flag alone.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications
{
    /// <summary>
    /// Notification for corrupted data.
    /// </summary>
    [Export(typeof(IOneWindowNotification))]
    public class CorruptedDataNotification : OneWindowNotificationBase
    {
        /// <inheritdoc />
        public override string Key => "String.ConnectDetect.CorruptedData.Message";

        /// <inheritdoc />
        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Warning;

        /// <summary>
        /// Initializes a new instance of the <see cref="CorruptedDataNotification"/> class.
        /// </summary>
        [ImportingConstructor]
        public CorruptedDataNotification()
        {
        }

        /// <inheritdoc />
        public override bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments, ReadOnlySideable<ConnectConflictType[]?> connectionConflicts)
        {
            // Passes the flag straight through, so the notification appears exactly while the
            // instrument reports corrupted data, on whichever side it is evaluated.
            return instrumentData.HasCorruptedData;
        }
    }
}
