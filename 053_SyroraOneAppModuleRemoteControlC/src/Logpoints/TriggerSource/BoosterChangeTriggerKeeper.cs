/*
 * Trigger-source keeper for booster changes. Current is settable, ResetToDefault sets it to
 * ProgramSlider, and before any set or reset it holds the enum's zero value.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints.TriggerSource;

public class BoosterChangeTriggerKeeper : ITriggerSourceKeeper<BoosterChangedTriggerSource>
{
    public BoosterChangedTriggerSource Default => BoosterChangedTriggerSource.ProgramSlider;
    public BoosterChangedTriggerSource Current { get; set; }

    public void ResetToDefault()
    {
        Current = Default;
    }
}
