using System;
using System.Collections.Generic;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

/// <summary>
/// Tinnitus service.
/// </summary>
[Open]
public class TinnitusServiceV1V1 : VolumeService
{
    /// <inheritdoc/>
    public override string Name => "tinnitus";

    /// <summary>
    /// Gets the version.
    /// </summary>
    public override Version Version => new Version(1, 1);

    /// <inheritdoc/>
    public override bool Required => false;

    /// <summary>
    /// Gets the key for modulation.
    /// </summary>
    public string ModulationKey => "modulation";

    /// <summary>
    /// Gets the key for isChangeable.
    /// </summary>
    public string IsChangeableKey => "is_changeable";

    /// <summary>
    /// Gets the endpoint for getting volume.
    /// </summary>
    public string GetVolume => GetContractPath(".get_tinnitus_volume");

    /// <summary>
    /// Gets the endpoint for setting volume.
    /// </summary>
    public string SetVolume => GetContractPath(".set_tinnitus_volume");

    /// <summary>
    /// Gets the endpoint for getting muted status.
    /// </summary>
    public string GetMuteState => GetContractPath(".get_tinnitus_mute_state");

    /// <summary>
    /// Gets the endpoint for setting muted status.
    /// </summary>
    public string SetMuteState => GetContractPath(".set_tinnitus_mute_state");

    /// <summary>
    /// Gets the endpoint for get modulation status.
    /// </summary>
    public string GetModulation => GetContractPath(".get_modulation");

    /// <summary>
    /// Gets the endpoint for set modulation status.
    /// </summary>
    public string SetModulation => GetContractPath(".set_modulation");

    /// <summary>
    /// Gets the endpoint for volume.
    /// </summary>
    public string VolumeChanged => GetContractPath(".tinnitus_volume_changed");

    /// <summary>
    /// Gets the endpoint for muting status.
    /// </summary>
    public string MuteStateChanged => GetContractPath(".tinnitus_mute_state_changed");

    /// <summary>
    /// Gets the endpoint for modulation.
    /// </summary>
    public string ModulationChanged => GetContractPath(".modulation_changed");

    /// <inheritdoc/>
    public override IReadOnlyList<string> Events =>
        new[] { VolumeChanged, MuteStateChanged, ModulationChanged };
}

/// <summary>
/// Tinnitus service.
/// </summary>
public sealed class TinnitusServiceV1V2 : TinnitusServiceV1V1
{
    /// <inheritdoc/>
    public override Version Version => new Version(1, 2);
}
