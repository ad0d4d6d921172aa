/*
 * Copies each component of a System.Version into properties serialized with camelCase names. Build
 * and Revision are -1 when the source version left them undefined.
 */
using System;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.CoreDumps.Api;

public sealed class VersionCamelCaseDto
{
    public VersionCamelCaseDto(Version version)
    {
        Major = version.Major;
        Minor = version.Minor;
        Build = version.Build;
        Revision = version.Revision;
        // MajorRevision and MinorRevision are the high and low 16 bits of Revision, so a Revision
        // of -1 gives -1 for both.
        MajorRevision = version.MajorRevision;
        MinorRevision = version.MinorRevision;
    }

    [JsonPropertyName("major")] public int Major { get; }

    [JsonPropertyName("minor")] public int Minor { get; }

    [JsonPropertyName("build")] public int Build { get; }

    [JsonPropertyName("revision")] public int Revision { get; }

    [JsonPropertyName("majorRevision")] public int MajorRevision { get; }

    [JsonPropertyName("minorRevision")] public int MinorRevision { get; }
}
