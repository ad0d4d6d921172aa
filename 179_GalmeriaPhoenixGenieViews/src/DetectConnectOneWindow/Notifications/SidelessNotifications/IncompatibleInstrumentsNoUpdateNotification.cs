/*
 * Shows the no-update incompatibility error only during remote assistance, the mirror of
 * IncompatibleInstrumentsNotification, which returns false whenever remote assistance is on. It
 * fires for a present, supported pair with a NonCompatibleFamilyGroup status, or else for any
 * InstrumentDoesNotSupportLinkedMode conflict.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SidelessNotifications
{
    [Export(typeof(IOneWindowSidelessNotification))]
    public class IncompatibleInstrumentsNoUpdateNotification : OneWindowSidelessNotificationBase
    {
        /// <inheritdoc />
        public override string Key => "String.ConnectDetect.Message.IncompatibleInstruments.NoUpdate";

        /// <inheritdoc />
        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Error;

        [ImportingConstructor]
        public IncompatibleInstrumentsNoUpdateNotification(
            Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus)
            : base(instrumentSelectionSupport, remoteAssistanceStatus)
        {
        }

        /// <inheritdoc />
        public override bool ShouldBeDisplayed(ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments, ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            // Outside remote assistance IncompatibleInstrumentsNotification applies instead, so
            // this one stays hidden.
            if (!IsRemoteAssistanceOn())
            {
                return false;
            }

            // A supported pair that is cofittable does not return false here; evaluation falls
            // through to the conflict check.
            if (AreBothInstrumentsPresentAndSupported(oneWindowSelection)
                && GetCofittableStatus(oneWindowSelection) == CofittableStatus.NonCompatibleFamilyGroup)
            {
                return true;
            }

            // Unlike the non-remote variant, a RecipientSupportsLinkedMode conflict does not
            // suppress this result.
            return HasConnectionConflict(connectionConflicts, ConnectConflictType.InstrumentDoesNotSupportLinkedMode);
        }
    }
}
