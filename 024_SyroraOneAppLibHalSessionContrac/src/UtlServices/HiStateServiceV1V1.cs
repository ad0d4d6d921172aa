using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

/// <summary>
/// Version 1.1 of the HiState context service.
/// </summary>
public sealed class HiStateServiceV1V1 : HiStateServiceV1V0
{
    /// <inheritdoc />
    public override Version Version => new Version(1, 1);

    /// <summary>
    /// Property name used for retrieving NearLink status for session state.
    /// </summary>
    public string NearlinkPartnerPresent => "nearlink_partner_present";

    /// <summary>
    /// Property name used for retrieving streaming quality for session state.
    /// </summary>
    public string StreamingQuality => "streaming_quality";

    /// <summary>
    /// Command name for querying NearLink status.
    /// </summary>
    public string GetNearlinkStatus => GetContractPath(".is_nearlink_partner_present");

    /// <summary>
    /// Command name for querying streaming quality.
    /// </summary>
    public string GetStreamingQuality => GetContractPath(".get_streaming_quality");

    /// <summary>
    /// Command name for tracking streaming quality.
    /// </summary>
    public string StreamingQualityChanged => GetContractPath(".streaming_quality_changed");

    /// <inheritdoc />
    public override IReadOnlyList<string> Events => base.Events.Append(StreamingQualityChanged).ToArray();
}
