using System;
using System.Collections.Generic;

namespace Syrora.SoundStudio.Player
{
    /// <summary>
    /// The audio output devices of the machine and the one the player uses.
    /// </summary>
    public interface IAudioDeviceService
    {
        event EventHandler CurrentDeviceChanged;

        event EventHandler CurrentDeviceDisconnected;

        event EventHandler DevicesChanged;

        event EventHandler DefaultDeviceChanged;

        IAudioDevice CurrentDevice { get; set; }

        IAudioDevice DefaultDevice { get; }

        IEnumerable<IAudioDevice> Devices { get; }

        IEnumerable<IAudioDevice> ActiveDevices { get; }
    }
}
