using System;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

/// <summary>
/// Version 1.2 of the volume control service.
/// </summary>
public sealed class VolumeControlServiceV1V2 : VolumeControlServiceV1V1
{
    /// <inheritdoc />
    public override Version Version => new(1, 2);

    /// <summary>
    /// Gets the key of the information whether volume is persisted.
    /// </summary>
    public string IsVolumePersistedKey => "persisted";

    /// <summary>
    /// Gets the command name for retrieving the current volume persisted value.
    /// </summary>
    public string GetVolumePersisted => GetContractPath(".get_volume_persistence");

    /// <summary>
    /// Gets the command name for setting the current volume persisted value.
    /// </summary>
    public string SetVolumePersisted => GetContractPath(".set_volume_persistence");
}
