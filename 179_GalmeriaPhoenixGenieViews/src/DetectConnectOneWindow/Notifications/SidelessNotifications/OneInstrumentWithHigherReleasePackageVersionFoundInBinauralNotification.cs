/*
 * Reports an error for a binaural conflict in which the pair is not both present and supported,
 * and the connection conflicts contain both InstrumentDoesNotSupportLinkedMode and
 * RecipientSupportsLinkedMode. Remote assistance hides it.
 */
using System.Collections.Generic;
using System;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SidelessNotifications;

[Export(typeof(IOneWindowSidelessNotification))]
public class OneInstrumentWithHigherReleasePackageVersionFoundInBinauralNotification : OneWindowSidelessNotificationBase
{
    /// <inheritdoc />
    public override string Key => "String.ConnectDetect.Conflict.OneInstrumentInBinauralFittingDetected.Message1";

    /// <inheritdoc />
    public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Error;

    [ImportingConstructor]
    public OneInstrumentWithHigherReleasePackageVersionFoundInBinauralNotification(
        Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
        Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus)
        : base(instrumentSelectionSupport, remoteAssistanceStatus)
    {
    }

    /// <inheritdoc />
    public override bool ShouldBeDisplayed(ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments, ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
    {
        // During remote assistance this message never shows, whatever conflicts are reported.
        if (IsRemoteAssistanceOn())
        {
            return false;
        }

        // A complete, supported pair never shows this message, whatever conflicts are reported.
        if (AreBothInstrumentsPresentAndSupported(oneWindowSelection))
        {
            return false;
        }

        // This conflict pair is exactly the case IncompatibleInstrumentsNotification excludes, so
        // the two never show together for one selection and conflict set.
        return HasConnectionConflict(connectionConflicts, ConnectConflictType.InstrumentDoesNotSupportLinkedMode) &&
               HasConnectionConflict(connectionConflicts, ConnectConflictType.RecipientSupportsLinkedMode);
    }
}
