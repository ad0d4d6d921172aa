/*
 * Contract that passes one VolumeEvent on for volume-changed logging.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints.Helpers;

public interface IVolumeChangedLogpointProxy
{
    void LogVolumeChanged(VolumeEvent volumeEvent);
}
