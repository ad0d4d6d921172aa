/*
 * Shows an error for two present, supported instruments that share a family group and have the
 * CompatibleFamilyGroup cofittable status, yet whose price point check is not the DemoFlex-fixable
 * mismatch. The checks run from the structural tests to the price point comparison, and each
 * failure returns false early. As a result, the price point service is queried only for pairs that
 * are otherwise cofittable.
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

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SidelessNotifications;

/// <summary>
/// One window notification for differing price points on instruments of same model and family
/// </summary>
[Export(typeof(IOneWindowSidelessNotification))]
public class DifferentPricePointsNotification : OneWindowSidelessNotificationBase
{

    /// <inheritdoc />
    public override string Key => "String.ConnectDetect.Message.DifferentPricePoints";

    /// <inheritdoc />
    public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Error;

    [ImportingConstructor]
    public DifferentPricePointsNotification(
        Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
        Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus)
        : base(instrumentSelectionSupport, remoteAssistanceStatus)
    {
    }

    /// <inheritdoc />
    public override bool ShouldBeDisplayed(
        ReadOnlySideable<IInstrumentData> oneWindowSelection,
        IEnumerable<IInstrumentData> detectedInstruments,
        ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
    {
        if (!AreBothInstrumentsPresentAndSupported(oneWindowSelection))
        {
            return false;
        }

        if (!InstrumentSelectionSupport.Value.AreInstrumentsInTheSameFamilyGroup(
            oneWindowSelection.Left.Family,
            oneWindowSelection.Right.Family))
        {
            // instruments are not in the same family, so it is not compatible. Do not display this notification in that case.
            return false;
        }

        // Even within one family group the cofittable status must be exactly
        // CompatibleFamilyGroup; any other status hides the notification.
        if(GetCofittableStatus(oneWindowSelection) != CofittableStatus.CompatibleFamilyGroup)
        {
            return false;
        }

        // The DemoFlex-fixable mismatch belongs to
        // DifferentPricePointsDemoFlexFixableNotification, so the two messages are not shown for
        // the same pair.
        if(InstrumentSelectionSupport.Value.CheckPricePointsCompatibility(
            oneWindowSelection.Left.InstrumentKey,
            oneWindowSelection.Right.InstrumentKey) ==
            PricePointsCompatibilityStatus.MismatchingPricePointIsInDemoFlex)
        {
            return false;
        }

        // Every other compatibility result that reaches this point shows the message; the status
        // is not inspected further.
        return true;
    }
}
