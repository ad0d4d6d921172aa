/*
 * Program-change trigger-source keeper that resets to UserInteraction.
 * RemoteControlAnalyticsLogger resets it after each program change is logged.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints.TriggerSource;

public class ProgramChangeTriggerKeeper : ITriggerSourceKeeper<ProgramChangeTriggerSource>
{
    public ProgramChangeTriggerSource Default => ProgramChangeTriggerSource.UserInteraction;
    public ProgramChangeTriggerSource Current { get; set; }

    public void ResetToDefault()
    {
        Current = Default;
    }
}
