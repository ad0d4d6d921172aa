using System;
using System.Collections.Generic;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

/// <summary>
/// Version 1.0 of the HiState context service.
/// </summary>
[Open]
public class HiStateServiceV1V0 : HiStateService
{
    /// <inheritdoc />
    public override Version Version => new Version(1, 0);

    /// <summary>
    /// Command for querying the last used TVA output.
    /// </summary>
    public string LastUsedAddress => "last_used_TVA_address";

    /// <summary>
    /// Command for querying the HI ble address.
    /// </summary>
    public string BleAddress => "ble_address";

    /// <summary>
    /// Command for querying the hearing instrument Audiotype.
    /// </summary>
    public string Audiotype => "audiotype";

    /// <summary>
    /// Command for querying the bondingListId for the programmable device in the session.
    /// </summary>
    public string BondingListId => "device_bonding_list_id";

    /// <summary>
    /// Command for querying the preferred TVA output.
    /// </summary>
    public string GetPreferredTva => GetContractPath(".get_preferred_tva");

    /// <summary>
    /// Command for querying the streaming type.
    /// </summary>
    public string GetStreamingType => GetContractPath(".get_streaming_type");

    /// <summary>
    /// Command for setting the preferred TVA output.
    /// </summary>
    public string SetPreferredTva => GetContractPath(".set_preferred_tva");

    /// <summary>
    /// Command for tracking the preferred TVA output.
    /// </summary>
    public string PreferredTvaChanged => GetContractPath(".preferred_tva_changed");

    /// <summary>
    /// Command for tracking the streaming type.
    /// </summary>
    public string StreamingStateChanged => GetContractPath(".streaming_type_changed");

    /// <inheritdoc />
    public override IReadOnlyList<string> Events => new[] { PreferredTvaChanged, StreamingStateChanged };
}
