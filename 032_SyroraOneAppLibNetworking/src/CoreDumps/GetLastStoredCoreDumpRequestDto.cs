/*
 * Carries a HiidVersion string, serial number and release package version for a last-stored core
 * dump request; the constructor wraps the version once in its camel-case DTO.
 */
using Syrora.OneApp.Lib.Networking.CoreDumps.Api;

namespace Syrora.OneApp.Lib.Networking.CoreDumps;

public sealed class GetLastStoredCoreDumpRequestDto
{
    public GetLastStoredCoreDumpRequestDto(string hiidVersion, string serialNumber, Version releasePackageVersion)
    {
        HiidVersion = hiidVersion;
        SerialNumber = serialNumber;
        ReleasePackageVersion = new VersionCamelCaseDto(releasePackageVersion);
    }

    public string HiidVersion { get; }

    public string SerialNumber { get; }

    public VersionCamelCaseDto ReleasePackageVersion { get; }
}
