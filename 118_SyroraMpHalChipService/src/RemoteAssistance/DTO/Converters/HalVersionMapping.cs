using System;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.Converters;

/// <summary>
/// HAL versions at which the remote-assistance transfer objects changed shape; the peers compare them
/// with the HAL version they negotiated.
/// </summary>
internal static class HalVersionMapping
{
    /// <summary>
    /// From this release on function packages carry ErrorIdDTOv2 and the newest command versions.
    /// </summary>
    public static readonly Version Release24Q2 = new(24, 2);
}
