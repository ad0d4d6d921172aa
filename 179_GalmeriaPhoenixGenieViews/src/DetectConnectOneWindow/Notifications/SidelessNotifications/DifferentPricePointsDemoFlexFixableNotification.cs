/*
 * Shows an error for two present, supported instruments whose price point mismatch the selection
 * support classifies as MismatchingPricePointIsInDemoFlex. Each such detection is also recorded in
 * usage logging. DifferentPricePointsNotification hides itself for exactly this compatibility
 * result, so the two never both show for it.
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
public class DifferentPricePointsDemoFlexFixableNotification : OneWindowSidelessNotificationBase
{
    /// <summary>
    /// Resolved only when a DemoFlex price point mismatch is actually found.
    /// </summary>
    private readonly Lazy<IUsageLoggingCommon> usageLogging;

    /// <inheritdoc />
    public override string Key => "String.ConnectDetect.Message.DifferentPricePoints.DemoFlexFixable";

    /// <inheritdoc />
    public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Error;

    [ImportingConstructor]
    public DifferentPricePointsDemoFlexFixableNotification(
        Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
        Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
        Lazy<IUsageLoggingCommon> usageLogging)
        : base(instrumentSelectionSupport, remoteAssistanceStatus)
    {
        this.usageLogging = usageLogging;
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

        // Only the MismatchingPricePointIsInDemoFlex result shows this notification; every other
        // compatibility status returns false.
        if(InstrumentSelectionSupport.Value.CheckPricePointsCompatibility(
            oneWindowSelection.Left.InstrumentKey,
            oneWindowSelection.Right.InstrumentKey) != PricePointsCompatibilityStatus.MismatchingPricePointIsInDemoFlex)
        {
            return false;
        }

        
        // only usage for logging does not affect the logic
        usageLogging.Value.LogDemoFlexPricePointMismatchDetected(
            oneWindowSelection.Left.InstrumentKey,
            oneWindowSelection.Right.InstrumentKey);

        // The log call runs on every evaluation that reaches this point, so checking the same pair
        // repeatedly logs it repeatedly.
        return true;
    }
}
