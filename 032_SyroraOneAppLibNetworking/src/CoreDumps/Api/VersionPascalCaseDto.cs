/*
 * Copies each component of a System.Version into properties serialized with PascalCase names, as
 * used inside the Hiid block. Build and Revision are -1 when undefined in the source version.
 */
using System;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.CoreDumps.Api;

public sealed class VersionPascalCaseDto
{
    public VersionPascalCaseDto(Version version)
    {
        Major = version.Major;
        Minor = version.Minor;
        Build = version.Build;
        Revision = version.Revision;
        // MajorRevision and MinorRevision are the high and low 16 bits of Revision; a Revision of
        // 65537 gives 1 and 1.
        MajorRevision = version.MajorRevision;
        MinorRevision = version.MinorRevision;
    }

    [JsonPropertyName("Major")] public int Major { get; }

    [JsonPropertyName("Minor")] public int Minor { get; }

    [JsonPropertyName("Build")] public int Build { get; }

    [JsonPropertyName("Revision")] public int Revision { get; }

    [JsonPropertyName("MajorRevision")] public int MajorRevision { get; }

    [JsonPropertyName("MinorRevision")] public int MinorRevision { get; }
}
