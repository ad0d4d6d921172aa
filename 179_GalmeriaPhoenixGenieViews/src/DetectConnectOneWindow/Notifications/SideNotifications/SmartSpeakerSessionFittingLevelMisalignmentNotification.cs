/*
 * Shows an info message when the session instrument on a side has a smart speaker module whose
 * reported fitting level differs from the session's, and supplies the session level for the
 * message text. Internal module errors take precedence. This notification requires their absence,
 * so it never shows together with the internal misalignment notification for the same instrument.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

[Export(typeof(IOneWindowNotification))]
public class SmartSpeakerSessionFittingLevelMisalignmentNotification : SmartSpeakerFittingLevelMisalignmentNotificationBase, IOneWindowNotificationParameterProvider, IOneWindowNotification
{
    private readonly IPhoenixStringResolver stringResolver;

    public override string Key => "String.ConnectDetect.Status.SmartSpeakerModule.SessionFittingLevelMisalignment.Format(PreviousFittingLevel)";

    [ImportingConstructor]
    public SmartSpeakerSessionFittingLevelMisalignmentNotification(
        Lazy<ISelectionSupport> selectionSupport,
        IViewController viewController,
        IPhoenixStringResolver stringResolver):
        base(selectionSupport)
    {
        this.stringResolver = stringResolver;
    }

    public override bool ShouldBeDisplayed(IInstrumentData instrumentData,
                                           ReadOnlySideable<IInstrumentData> oneWindowSelection,
                                           IEnumerable<IInstrumentData> detectedInstruments,
                                           ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
    {
        if (!instrumentData.SelectedSide.HasValue)
        {
            throw new InvalidOperationException("Cannot get notification for an instrument that is not selected.");
        }

        // The side check above must come first, because HasInstrumentInSessionSmartSpeaker reads
        // SelectedSide.Value without checking it.
        return HasInstrumentInSessionSmartSpeaker(instrumentData) &&
               !HasInternalSmartSpeakerFittingLevelMisalignment(instrumentData) &&
               HasSessionSmartSpeakerFittingLevelMisalignment(instrumentData);
    }

    public object[] GetParameters(IInstrumentData instrumentData)
    {
        if (!instrumentData.SelectedSide.HasValue)
        {
            return new object[] { string.Empty };
        }

        var side = instrumentData.SelectedSide.Value;
        // Uses the session instrument's fitting level, not the one the module reports. A missing
        // session instrument or an empty level gives one empty string parameter.
        var childrenFittingLevel = selectionSupport.Value.Instruments[side]?.InstrumentId.FittingLevel();

        return string.IsNullOrEmpty(childrenFittingLevel)
            ? new object[] { string.Empty }
            : [stringResolver.GetString("String." + childrenFittingLevel)];
    }

    /// <summary>
    /// The only call comes after the side has been checked. It asks InstrumentFeatures whether the
    /// session instrument on that side has a smart speaker module.
    /// </summary>
    bool HasInstrumentInSessionSmartSpeaker(IInstrumentData instrumentData)
    {
        var side = instrumentData.SelectedSide.Value;
        var instrumentKey = selectionSupport.Value.Instruments[side];

        return InstrumentFeatures.HasSmartSpeakerModule(instrumentKey);
    }
}
