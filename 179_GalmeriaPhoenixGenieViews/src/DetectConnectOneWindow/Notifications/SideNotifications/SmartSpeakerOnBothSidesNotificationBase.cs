/*
 * Decides whether a both-sides smart speaker error is shown. A subclass supplies the one
 * SmartSpeakerState to look for, and ShouldBeDisplayed returns true only when both instruments in
 * the one-window selection are present and supported, both carry smart speaker module data, and
 * both report exactly that state. The per-instrument argument is used only to require a selected
 * side, so for the same selection the answer is identical for either side.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

/// <summary>
/// Base notification when both instruments have a specified smart speaker state .
/// </summary>
public abstract class SmartSpeakerOnBothSidesNotificationBase : OneWindowNotificationBase
{
    private readonly Lazy<ISelectionSupport> selectionSupport;

    /// <inheritdoc />
    public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Error;

    /// <summary>
    /// The state both sides must match; the faulty and missing subclasses return Faulty and
    /// Missing.
    /// </summary>
    protected abstract SmartSpeakerState SmartSpeakerStateState { get; }

    protected SmartSpeakerOnBothSidesNotificationBase(Lazy<ISelectionSupport> selectionSupport)
    {
        this.selectionSupport = selectionSupport;
    }

    /// <inheritdoc />
    public override bool ShouldBeDisplayed(IInstrumentData instrumentData,
        ReadOnlySideable<IInstrumentData> oneWindowSelection,
        IEnumerable<IInstrumentData> detectedInstruments,
        ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
    {
        // Asking about an instrument with no selected side is treated as a caller error, not as a
        // false result.
        if (!instrumentData.SelectedSide.HasValue)
        {
            throw new InvalidOperationException("Cannot get notification for an instrument that is not selected.");
        }

        // A selection lacking either instrument never shows the notification.
        if (!selectionSupport.Value.Instruments.HasBoth)
        {
            return false;
        }

        if (!oneWindowSelection.Left.IsPresent || !oneWindowSelection.Right.IsPresent ||
            !oneWindowSelection.Left.IsSupported || !oneWindowSelection.Right.IsSupported)
        {
            return false;
        }

        // Null-conditional access returns false when DetectInfo or its module data is absent on
        // either side, so the state reads below never meet a null.
        if (oneWindowSelection.Left.DetectInfo?.SmartSpeakerModuleData == null ||
            oneWindowSelection.Right.DetectInfo?.SmartSpeakerModuleData == null)
        {
            return false;
        }

        var leftInstrumentSmartSpeakerState = oneWindowSelection.Left.DetectInfo.SmartSpeakerModuleData.State;
        var rightInstrumentSmartSpeakerState = oneWindowSelection.Right.DetectInfo.SmartSpeakerModuleData.State;
        return leftInstrumentSmartSpeakerState == SmartSpeakerStateState &&
               rightInstrumentSmartSpeakerState == SmartSpeakerStateState;
    }
}
