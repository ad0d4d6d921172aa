/*
 * Phone-mic trigger-source keeper. Current is settable, ResetToDefault returns it to App, and
 * until set it holds the enum's zero value.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints.TriggerSource;

public class RemoteMicChangeTriggerKeeper : ITriggerSourceKeeper<PhoneMicChangedTriggerSource>
{
    public PhoneMicChangedTriggerSource Default => PhoneMicChangedTriggerSource.App;
    public PhoneMicChangedTriggerSource Current { get; set; }

    public void ResetToDefault()
    {
        Current = Default;
    }
}
