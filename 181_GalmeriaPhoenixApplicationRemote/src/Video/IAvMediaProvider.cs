using System.Collections.Generic;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Video;

public interface IAvMediaProvider
{
    /// <summary>
    /// Audio devices that are excluded from selection.
    /// </summary>
    List<string> GetBlackListedAudioDevices();

    /// <summary>
    ///     This method returns the default communications audio device id and the
    ///     corresponding device name (used in 'Select speakers' dropdown)
    /// </summary>
    (string DeviceId, string DeviceName) GetDefaultAudioCommunicationDevice();

    /// <summary>
    ///     Returns available endpoints with Console/Comms role
    /// </summary>
    Dictionary<string, string> GetSystemAudioOutputDevices();

    bool IsDefaultAudioCommunicationDeviceSet();

    bool IsVideoBackgroundBlurEnabled { get; }
}
