/*
 * Mute trigger-source keeper whose reset value is Unknown. RemoteControlAnalyticsLogger resets it
 * when logging a mute change, and before that Current holds the enum's zero value.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints.TriggerSource;

public class MuteTriggerKeeper : ITriggerSourceKeeper<MuteTriggerSource>
{
    public MuteTriggerSource Default => MuteTriggerSource.Unknown;
    public MuteTriggerSource Current { get; set; }

    public void ResetToDefault()
    {
        Current = Default;
    }
}
