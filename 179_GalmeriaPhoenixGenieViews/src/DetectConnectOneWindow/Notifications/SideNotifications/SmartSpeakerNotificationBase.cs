/*
 * Base for smart speaker warnings on one side, where each derived class names the module state it
 * looks for. A side without detected module data never shows. If the opposite selection is absent,
 * not present or lacks module data, the state alone decides. Otherwise the opposite side must also
 * hold the counterpart state or be attached and working.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

public abstract class SmartSpeakerNotificationBase : OneWindowNotificationBase
{
    protected abstract SmartSpeakerState SmartSpeakerState { get; }

    public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Warning;

    public override bool ShouldBeDisplayed(
        IInstrumentData instrumentData,
        ReadOnlySideable<IInstrumentData> oneWindowSelection,
        IEnumerable<IInstrumentData> detectedInstruments,
        ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
    {
        if (!instrumentData.SelectedSide.HasValue)
        {
            throw new InvalidOperationException("Cannot get notification for an instrument that is not selected.");
        }

        if (instrumentData.DetectInfo?.SmartSpeakerModuleData is null)
        {
            return false;
        }

        var selectedSide = instrumentData.SelectedSide.Value;
        var state = instrumentData.DetectInfo.SmartSpeakerModuleData.State;

        if (oneWindowSelection[selectedSide.Flip()] == null || !oneWindowSelection[selectedSide.Flip()].IsPresent || oneWindowSelection[selectedSide.Flip()]?.DetectInfo?.SmartSpeakerModuleData is null)
        {
            return state == SmartSpeakerState;
        }

        var otherInstrumentState = oneWindowSelection[selectedSide.Flip()].DetectInfo.SmartSpeakerModuleData.State;
        // The counterpart of the target is Missing when the target is Attached, and Attached for
        // any other target. Example: target Missing, this side Missing and opposite side Attached
        // gives true.
        var expectedSide = SmartSpeakerState == SmartSpeakerState.SmartSpeakerAttached ? SmartSpeakerState.SmartSpeakerMissing : SmartSpeakerState.SmartSpeakerAttached;

        return state == SmartSpeakerState && (otherInstrumentState == expectedSide || otherInstrumentState.IsSmartSpeakerAttachedAndWorking());
    }
}
