/*
 * Shares two fitting level checks for smart speaker notifications. One reads the error state
 * reported by the instrument's own smart speaker module. The other compares the session
 * instrument's fitting level on the same side with the level the module reports. The selection
 * support is protected so derived classes can read session instruments too.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

using static Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions; // the HipcConfiguration extensions of 202 (171 repeats some with the same signatures; this inner import is found first)

public abstract class SmartSpeakerFittingLevelMisalignmentNotificationBase : OneWindowNotificationBase
{
    protected readonly Lazy<ISelectionSupport> selectionSupport;

    public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Info;

    protected SmartSpeakerFittingLevelMisalignmentNotificationBase(Lazy<ISelectionSupport> selectionSupport)
    {
        this.selectionSupport = selectionSupport;
    }

    protected bool HasInternalSmartSpeakerFittingLevelMisalignment(IInstrumentData instrumentData)
    {
        var smartSpeakerData = instrumentData.InstrumentKey.SmartSpeakerModuleData;
        if (smartSpeakerData == null)
        {
            return false;
        }

        return smartSpeakerData.State.HasFittingLevelError();
    }

    protected bool HasSessionSmartSpeakerFittingLevelMisalignment(IInstrumentData instrumentData)
    {
        // Throws InvalidOperationException when the instrument has no selected side, because
        // Nullable.Value is read directly.
        var side = instrumentData.SelectedSide!.Value;
        var sessionFittingLevel = selectionSupport.Value.Instruments[side]?.InstrumentId.FittingLevelValue();
        var fittingLevelFromSSM = instrumentData.InstrumentKey?.SmartSpeakerModuleData?.FittingLevel;

        // Missing data on either side means no misalignment. Example: session level A and module
        // level B gives true, but a null or empty session level gives false whatever the module
        // reports. The comparison is ordinal and case-sensitive.
        return !string.IsNullOrEmpty(sessionFittingLevel) && !string.IsNullOrEmpty(fittingLevelFromSSM) &&
               sessionFittingLevel != fittingLevelFromSSM;
    }
}
