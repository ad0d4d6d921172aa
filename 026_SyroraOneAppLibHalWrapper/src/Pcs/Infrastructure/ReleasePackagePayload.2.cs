namespace Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure;

/// <summary>
/// Describes required details to download a release package
/// </summary>
/// <param name="GenericModelUid">The generic model uid of the release</param>
/// <param name="FirmwarePartNumber">The firmware part number of the release</param>
/// <param name="Version">The release package version</param>
public record ReleasePackagePayload(
    uint GenericModelUid,
    string FirmwarePartNumber,
    Version Version)
{
}
