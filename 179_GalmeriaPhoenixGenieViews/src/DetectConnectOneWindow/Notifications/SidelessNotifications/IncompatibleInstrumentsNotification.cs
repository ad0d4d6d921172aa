/*
 * Shows the incompatible instruments error outside remote assistance. For a present, supported
 * pair, it requires a NonCompatibleFamilyGroup status and no exceeded demo counter, judged from
 * the pair's serial numbers, DemoFlex flags and counters. Without such a pair it relies on
 * connection conflicts: InstrumentDoesNotSupportLinkedMode must be present and
 * RecipientSupportsLinkedMode absent. When both conflicts are present,
 * OneInstrumentWithHigherReleasePackageVersionFoundInBinauralNotification takes the case instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
// using Galmeria.Phoenix.BusinessLogic.DemoFlex.Interfaces;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.DemoManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SidelessNotifications;

[Export(typeof(IOneWindowSidelessNotification))]
public class IncompatibleInstrumentsNotification : OneWindowSidelessNotificationBase
{
    private readonly Lazy<IDemoFlexSupport> demoFlexSupport;

    /// <inheritdoc />
    public override string Key => "String.ConnectDetect.Message.IncompatibleInstruments";

    /// <inheritdoc />
    public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Error;

    [ImportingConstructor]
    public IncompatibleInstrumentsNotification(
        Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
        Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
        Lazy<IDemoFlexSupport> demoFlexSupport)
        : base(instrumentSelectionSupport, remoteAssistanceStatus)
    {
        this.demoFlexSupport = demoFlexSupport;
    }

    /// <inheritdoc />
    public override bool ShouldBeDisplayed(ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments, ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
    {
        // During remote assistance IncompatibleInstrumentsNoUpdateNotification covers these cases
        // instead.
        if (IsRemoteAssistanceOn())
        {
            return false;
        }

        if (AreBothInstrumentsPresentAndSupported(oneWindowSelection))
        {
            var cofittableStatus = GetCofittableStatus(oneWindowSelection);

            // Stays false if the selection is null, leaving the result to the family group status
            // alone.
            var demoLimitExceed = false;
            if (oneWindowSelection != null)
            {
                // Each side's values are gathered with null-conditional access, so an absent
                // instrument or DetectInfo passes null for that side; the limit counts as exceeded
                // when the returned sequence has any element.
                demoLimitExceed = demoFlexSupport.Value
                    .HasDemoCounterExceededMaxLimit(
                        new Sideable<string>
                        {
                            Left = oneWindowSelection.Left?.SerialNumber,
                            Right = oneWindowSelection.Right?.SerialNumber
                        },
                        new Sideable<bool?>
                        {
                            Left = oneWindowSelection.Left?.IsDemoFlexInstrument,
                            Right = oneWindowSelection.Right?.IsDemoFlexInstrument
                        },
                        new Sideable<uint?>
                        {
                            Left = oneWindowSelection.Left?.DetectInfo?.DemoFlexCounter,
                            Right = oneWindowSelection.Right?.DetectInfo?.DemoFlexCounter
                        }).Any();
            }

            // An exceeded demo limit hides this error even for non-cofittable families;
            // NonCompatibleFamilyGroup with an exceeded counter returns false.
            return cofittableStatus == CofittableStatus.NonCompatibleFamilyGroup && !demoLimitExceed;
        }

        // Reached only when the pair is not both present and supported.
        return HasConnectionConflict(connectionConflicts, ConnectConflictType.InstrumentDoesNotSupportLinkedMode)
               && !HasConnectionConflict(connectionConflicts, ConnectConflictType.RecipientSupportsLinkedMode);
    }
}
