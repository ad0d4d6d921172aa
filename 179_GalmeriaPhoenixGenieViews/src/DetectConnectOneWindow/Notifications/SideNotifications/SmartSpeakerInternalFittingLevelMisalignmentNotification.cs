/*
 * Shows an info message when an instrument's smart speaker module reports a fitting level error,
 * and supplies the text inserted into that message. Whether it displays depends only on the
 * module's own error state. The parameter is the instrument's own fitting level, resolved into a
 * localized string.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

[Export(typeof(IOneWindowNotification))]
public class SmartSpeakerInternalFittingLevelMisalignmentNotification : SmartSpeakerFittingLevelMisalignmentNotificationBase, IOneWindowNotificationParameterProvider, IOneWindowNotification
{
    private readonly IPhoenixStringResolver stringResolver;

    public override string Key => "String.ConnectDetect.Status.SmartSpeakerModule.InternalFittingLevelMisalignment.Format(PreviousFittingLevel)";

    [ImportingConstructor]
    public SmartSpeakerInternalFittingLevelMisalignmentNotification(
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
        // Checked here so an unselected instrument fails loudly, even though the internal check
        // itself never reads the side.
        if (!instrumentData.SelectedSide.HasValue)
        {
            throw new InvalidOperationException("Cannot get notification for an instrument that is not selected.");
        }

        return HasInternalSmartSpeakerFittingLevelMisalignment(instrumentData);
    }

    public object[] GetParameters(IInstrumentData instrumentData)
    {
        var fittingLevel = instrumentData?.InstrumentKey.InstrumentId.FittingLevel();

        // Always returns exactly one parameter. It is an empty string when no fitting level is
        // found, including when instrumentData is null. Otherwise it is the string resolved from
        // the key "String." followed by the level.
        return string.IsNullOrEmpty(fittingLevel) ? new object[] { string.Empty } : [stringResolver.GetString($"String.{fittingLevel}")];
    }
}
