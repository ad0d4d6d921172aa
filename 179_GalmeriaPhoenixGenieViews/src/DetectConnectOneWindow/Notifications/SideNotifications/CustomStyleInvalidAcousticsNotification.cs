/*
 * Notification keyed for custom-style invalid acoustics, raised for any instrument whose acoustics
 * are not reported as supported. It carries the Success status type rather than Warning or Error.
 * Like the corrupted-data notification, it uses only the instrument passed in and ignores the
 * other arguments.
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
    /// Notification for custom style invalid acoustics.
    /// </summary>
    [Export(typeof(IOneWindowNotification))]
    public class CustomStyleInvalidAcousticsNotification : OneWindowNotificationBase
    {
        /// <inheritdoc />
        public override string Key => "String.ConnectDetect.Status.CustomStyleInvalidAcoustics";

        /// <inheritdoc />
        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Success;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomStyleInvalidAcousticsNotification"/> class.
        /// </summary>
        [ImportingConstructor]
        public CustomStyleInvalidAcousticsNotification()
        {
        }

        /// <inheritdoc />
        public override bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments, ReadOnlySideable<ConnectConflictType[]?> connectionConflicts)
        {
            // Inverted flag: supported acoustics give false and unsupported acoustics give true,
            // and no other input affects the result.
            return !instrumentData.HasSupportedAcoustics;
        }
    }
}
