using System;
using System.Collections.Generic;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

/// <summary>
/// Version 2 of the HiState context service.
/// </summary>
[Open]
public class HiStateServiceV2V0 : HiStateService
{
    /// <inheritdoc />
    public override Version Version => new Version(2, 0);

    /// <summary>
    /// Command for querying the HI ble address.
    /// </summary>
    public string BleAddress => "ble_address";

    /// <summary>
    /// Command for querying the hearing instrument AudioType.
    /// </summary>
    public string Audiotype => "audiotype";

    /// <summary>
    /// Command for querying the preferred TVA output.
    /// </summary>
    public string GetPreferredTva => GetContractPath(".get_preferred_tva");

    /// <summary>
    /// Command for setting the preferred TVA output.
    /// </summary>
    public string SetPreferredTva => GetContractPath(".set_preferred_tva");

    /// <summary>
    /// Command for tracking the preferred TVA output.
    /// </summary>
    public string PreferredTvaChanged => GetContractPath(".preferred_tva_changed");

    /// <summary>
    /// Command for querying the streaming type.
    /// </summary>
    public string GetStreamingType => GetContractPath(".get_streaming_type");

    /// <summary>
    /// Command for tracking the streaming type.
    /// </summary>
    public string StreamingStateChanged => GetContractPath(".streaming_type_changed");

    // v1.1 additions

    /// <summary>
    /// Property name used for retrieving NearLink status for session state.
    /// </summary>
    public string NearlinkPartnerPresent => "nearlink_partner_present";

    /// <summary>
    /// Command for querying NearLink status.
    /// </summary>
    public string GetNearlinkStatus => GetContractPath(".is_nearlink_partner_present");

    /// <summary>
    /// Property name used for retrieving streaming quality for session state.
    /// </summary>
    public string StreamingQuality => "streaming_quality";

    /// <summary>
    /// Command for querying streaming quality.
    /// </summary>
    public string GetStreamingQuality => GetContractPath(".get_streaming_quality");

    /// <summary>
    /// Command for tracking streaming quality.
    /// </summary>
    public string StreamingQualityChanged => GetContractPath(".streaming_quality_changed");

    /// <inheritdoc />
    public override IReadOnlyList<string> Events
        => new[]
        {
            PreferredTvaChanged,
            StreamingStateChanged,
            StreamingQualityChanged
        };
}
