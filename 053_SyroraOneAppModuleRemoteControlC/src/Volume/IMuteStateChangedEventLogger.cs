/*
 * Contract for sending a log record for one mute event.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

public interface IMuteStateChangedEventLogger
{
    void SendLog(MuteEvent muteEvent);
}
