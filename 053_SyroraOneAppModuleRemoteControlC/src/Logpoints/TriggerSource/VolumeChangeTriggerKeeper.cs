/*
 * Volume trigger-source keeper that resets to NotDescribed. VolumeChangedLogpointProxy reads its
 * Current, and RemoteControlAnalyticsLogger resets a keeper of this type on each volume event.
 */
using LogTriggerSource = Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models.TriggerSource;

namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints.TriggerSource;

public class VolumeChangeTriggerKeeper : ITriggerSourceKeeper<LogTriggerSource>
{
    public LogTriggerSource Default => LogTriggerSource.NotDescribed;
    public LogTriggerSource Current { get; set; }

    public void ResetToDefault()
    {
        Current = Default;
    }
}
