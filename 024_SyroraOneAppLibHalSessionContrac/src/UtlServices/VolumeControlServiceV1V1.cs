using System;
using System.Collections.Generic;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

/// <inheritdoc />
/// <remarks>
/// Version 1.1 of the volume control service.
/// </remarks>
[Open]
public class VolumeControlServiceV1V1: VolumeService
{
    /// <inheritdoc />
    public override string Name => "volume_control";

    /// <inheritdoc />
    public override Version Version => new Version(1, 1);

    /// <inheritdoc />
    public override bool Required => true;

    /// <summary>
    /// Gets the command name for retrieving the current volume info from the HI device.
    /// </summary>
    public string GetInfo => GetContractPath(".get_info");

    /// <summary>
    /// Gets the command name for retrieving the current volume from the HI device.
    /// </summary>
    public string GetVolume => GetContractPath(".get_volume");

    /// <summary>
    /// Gets the command name for retrieving the current volume mute state from the HI device.
    /// </summary>
    public string GetMuteState => GetContractPath(".get_mute_state");

    /// <summary>
    /// Gets the command name for retrieving the current streaming volume from the HI device.
    /// </summary>
    public string GetStreamingVolume => GetContractPath(".get_streaming_volume");

    /// <summary>
    /// Gets the command name for retrieving the current streaming volume mute state from the HI device.
    /// </summary>
    public string GetStreamingMuteState => GetContractPath(".get_streaming_mute_state");

    /// <summary>
    /// Gets the command name for setting the volume on the HI device.
    /// </summary>
    public string SetVolume => GetContractPath(".set_volume");

    /// <summary>
    /// Gets the command name for setting the volume mute state on the HI device.
    /// </summary>
    public string SetMuteState => GetContractPath(".set_mute_state");

    /// <summary>
    /// Gets the command name for setting the streaming volume on the HI device.
    /// </summary>
    public string SetStreamingVolume => GetContractPath(".set_streaming_volume");

    /// <summary>
    /// Gets the command name for setting the streaming volume mute state on the HI device.
    /// </summary>
    public string SetStreamingMuteState => GetContractPath(".set_streaming_mute_state");

    /// <summary>
    /// Get the command name for tracking volume changes.
    /// </summary>
    public string VolumeChanged => GetContractPath(".volume_changed");

    /// <summary>
    /// Get the command name for tracking volume mute state changes.
    /// </summary>
    public string MuteStateChanged => GetContractPath(".mute_state_changed");

    /// <summary>
    /// Get the command name for tracking streaming volume changes.
    /// </summary>
    public string StreamingVolumeChanged => GetContractPath(".streaming_volume_changed");

    /// <summary>
    /// Get the command name for tracking streaming volume mute state changes.
    /// </summary>
    public string StreamingMuteStateChanged => GetContractPath(".streaming_mute_state_changed");

    /// <inheritdoc />
    public override IReadOnlyList<string> Events => new[]
    {
        VolumeChanged,
        MuteStateChanged,
        StreamingVolumeChanged,
        StreamingMuteStateChanged
    };
}
