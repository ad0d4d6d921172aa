using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

/// <summary>
/// A side-related base notification
/// </summary>
public abstract class WrongSideNotificationBase : OneWindowNotificationBase
{
    private readonly Lazy<ICommunicationDevicesProvider> communicationDevicesProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="WrongSideNotificationBase"/> class
    /// </summary>
    /// <param name="communicationDevicesProvider">The communication devices provider</param>
    [ImportingConstructor]
    public WrongSideNotificationBase(Lazy<ICommunicationDevicesProvider> communicationDevicesProvider)
    {
        this.communicationDevicesProvider = communicationDevicesProvider;
    }

    /// <summary>
    /// Returns whether the selected side is different from the physical or fitted side.
    /// </summary>
    /// <param name="instrumentData">The instrument's data</param>
    protected static bool HasWrongSide(IInstrumentData instrumentData)
    {
        // A null physical or fitted side never counts as a mismatch. With both null the result is
        // false, whatever the selected side is. Either known side that differs from the selected
        // side is enough to make this true.
        return (instrumentData.PhysicalSide != null && instrumentData.PhysicalSide != instrumentData.SelectedSide)
               || (instrumentData.FittedSide != null && instrumentData.FittedSide != instrumentData.SelectedSide);
    }

    /// <summary>
    /// Returns whether the side at which the smart speaker is detected is different from the port
    /// </summary>
    /// <param name="instrumentData">The instrument's data</param>
    protected bool IsSmartSpeakerSideDifferentThanPort(IInstrumentData instrumentData)
    {
        // A missing device, or one whose wireless flag is unknown, counts as wired, so the speaker
        // check still runs for it.
        if (communicationDevicesProvider.Value.LastCommunicationDevice?.IsWireless ?? false)
        {
            // wireless devices allow side swap so we want to show notifications only for wired devices.
            return false;
        }

        // Without an attached, working smart speaker there is no speaker side to compare, so no
        // conflict is reported.
        if (!IsSmartSpeakerSupported(instrumentData))
        {
            return false;
        }

        var detectInfo = instrumentData.DetectInfo;
        // Only reached when IsSmartSpeakerSupported has confirmed that DetectInfo and
        // SmartSpeakerModuleData are non-null.
        return !(detectInfo.ProposedSide == detectInfo.SmartSpeakerModuleData.PhysicalSide);
    }

    /// <summary>
    /// Returns whether the side at which the smart speaker is detected is different from the fitted side
    /// </summary>
    /// <param name="instrumentData">The instrument's data</param>
    protected bool IsSmartSpeakerSideDifferentThanFittedSide(IInstrumentData instrumentData)
    {
        if (!IsSmartSpeakerSupported(instrumentData))
        {
            return false;
        }

        var detectInfo = instrumentData.DetectInfo;
        // A null fitted side means there is nothing to contradict, so the result is false even
        // when the speaker reports a side.
        return detectInfo.FittedSide != null && !(detectInfo.FittedSide == detectInfo.SmartSpeakerModuleData.PhysicalSide);
    }

    private bool IsSmartSpeakerSupported(IInstrumentData instrumentData)
    {
        // The null-conditional guards against missing detect info. The state is checked only after
        // the module data is known to be non-null.
        return instrumentData.DetectInfo?.SmartSpeakerModuleData != null
               && instrumentData.DetectInfo.SmartSpeakerModuleData.State.IsSmartSpeakerAttachedAndWorking();
    }
}
