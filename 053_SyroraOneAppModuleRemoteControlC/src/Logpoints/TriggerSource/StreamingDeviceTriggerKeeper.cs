/*
 * Trigger-source keeper for ActiveTvaOrEduMicChangedEventSource values that resets to Unknown.
 * Current holds the enum's zero value until it is set or reset.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints.TriggerSource;

public class StreamingDeviceTriggerKeeper : ITriggerSourceKeeper<ActiveTvaOrEduMicChangedEventSource>
{
    public ActiveTvaOrEduMicChangedEventSource Default => ActiveTvaOrEduMicChangedEventSource.Unknown;
    public ActiveTvaOrEduMicChangedEventSource Current { get; set; }

    public void ResetToDefault()
    {
        Current = Default;
    }
}
