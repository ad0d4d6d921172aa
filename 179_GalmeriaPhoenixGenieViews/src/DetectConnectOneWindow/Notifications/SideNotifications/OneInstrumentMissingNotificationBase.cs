/*
 * Holds the checks shared by the missing-partner notifications. Session instruments are read
 * through a lazily resolved selection support, and the current workflow step through navigation
 * control. Derived classes turn an instrument's selected side into the partner side and then
 * combine these checks: whether the session is binaural and the partner selection is a real
 * detected device, whether the session instrument was detected by serial number, whether the
 * detected smart speakers all fail on a side, and whether the partner's fitting level differs from
 * the session's. Severity defaults to Info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

public abstract class OneInstrumentMissingNotificationBase : OneWindowNotificationBase
{
    private readonly Lazy<ISelectionSupport> selectionSupport;
    private readonly Lazy<INavigationControl> navigationControl;

    public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Info;

    protected OneInstrumentMissingNotificationBase(
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<INavigationControl> navigationControl)
    {
        this.selectionSupport = selectionSupport;
        this.navigationControl = navigationControl;
    }

    protected bool IsSelectedCompatibleInstrumentInBinauralSession(
        StrictSide side,
        ReadOnlySideable<IInstrumentData> oneWindowSelection,
        ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
    {
        // A session without instruments on both sides never produces a missing-partner message.
        if (!selectionSupport.Value.Instruments.HasBoth)
        {
            return false;
        }

        if (HasConnectionConflict(connectionConflicts[side], ConnectConflictType.UnmatchedInstruments))
        {
            return false;
        }

        return oneWindowSelection[side]?.IsRealDetectedDevice ?? false;
    }

    protected bool IsInstrumentFromSelectionFound(
        StrictSide side,
        IEnumerable<IInstrumentData> detectedInstruments)
    {
        var sessionInstrument = selectionSupport.Value.Instruments[side];

        if (sessionInstrument == null)
        {
            return false;
        }

        return detectedInstruments.Any(x => x.SerialNumber == sessionInstrument.SerialNumber);
    }

    protected StrictSide NotificationSide(IInstrumentData instrument)
    {
        return instrument.SelectedSide ??
            throw new InvalidOperationException("Cannot get notification for an instrument that is not selected.");
    }

    protected bool DoAllMatchingInstrumentsHaveNotWorkingSmartSpeaker(StrictSide side, IEnumerable<IInstrumentData> detectedInstruments, string otherSideSerialNumber)
    {
        // Drops the partner by serial number and then keeps only instruments with a smart speaker
        // module. The query is deferred, so it is enumerated by both Any and All.
        var instrumentsFromDifferentSide = detectedInstruments.Where(x => x.SerialNumber != otherSideSerialNumber);

        var instrumentsWithSmartSpeaker = instrumentsFromDifferentSide
            .Where(x => InstrumentFeatures.HasSmartSpeakerModule(x.InstrumentKey));

        bool AllDetectedInstrumentsHaveNotWorkingSmartSpeaker()
        {
            return instrumentsWithSmartSpeaker
                .All(x => !x.InstrumentKey.SmartSpeakerModuleData.State.IsSmartSpeakerAttachedAndWorking() ||
                         x.InstrumentKey.SmartSpeakerModuleData.PhysicalSide != side);
        }

        // An empty filtered set gives false. Example: with side Left and one remaining instrument
        // whose working speaker sits on Left, the result is false. Move that speaker to Right, or
        // make it not working, and the result is true.
        return instrumentsWithSmartSpeaker.Any() && AllDetectedInstrumentsHaveNotWorkingSmartSpeaker();
    }

    protected bool HasChangedFittingLevel(StrictSide side, IInstrumentData instrument)
    {
        if (!selectionSupport.Value.Instruments.HasBoth)
        {
            return false;
        }

        var sessionInstrument = selectionSupport.Value.Instruments[side];

        if (sessionInstrument == null)
        {
            return false;
        }

        // Levels are compared only in the fitting or end-of-session organizer step, or in the
        // instrument updater task. In any other step the level counts as unchanged.
        bool isFittingLevelChanged =
            (navigationControl.Value.OrganizerStep == "FittingStep" ||
                navigationControl.Value.OrganizerStep == "EndSessionStep" ||
                navigationControl.Value.Task == "InstrumentUpdater");

        return isFittingLevelChanged ?
            sessionInstrument.SmartSpeakerModuleData?.FittingLevel != instrument.InstrumentKey?.SmartSpeakerModuleData?.FittingLevel :
            false;
    }
}
