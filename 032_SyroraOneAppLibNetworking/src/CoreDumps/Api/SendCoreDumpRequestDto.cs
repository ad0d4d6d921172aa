/*
 * Shapes CoreDumpsDto data into a JSON request body with camelCase top-level names and a nested
 * Hiid block whose names are PascalCase. The constructor copies fields across, wraps the release
 * version in VersionPascalCaseDto, turns the Hiid version into a string and snapshots the items
 * into a list.
 */
using Syrora.OneApp.Lib.Networking.Contracts.CoreDumps;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.CoreDumps.Api;

public sealed class SendCoreDumpRequestDto
{
    public SendCoreDumpRequestDto(CoreDumpsDto coreDumps)
    {
        Hiid = new HiidDto(coreDumps.SerialNumber, new VersionPascalCaseDto(coreDumps.ReleasePackageVersion),
            coreDumps.HiidJsonData);
        HiidVersion = coreDumps.HiidVersion.ToString();
        EsPlatformTargetUid = coreDumps.EsPlatformTargetsUid;
        CollectionTimestamp = coreDumps.CollectionTimeStamp;
        // ToList enumerates the items once at construction into a new list, so later changes to
        // the source do not reach the request.
        Items = coreDumps.Items.ToList();
    }

    [JsonPropertyName("hiid")] public HiidDto Hiid { get; }

    [JsonPropertyName("hiidVersion")] public string HiidVersion { get; }

    [JsonPropertyName("esPlatformTargetUID")]
    public int EsPlatformTargetUid { get; }

    [JsonPropertyName("collectionTimestamp")]
    public DateTimeOffset CollectionTimestamp { get; }

    [JsonPropertyName("items")] public List<CoreDumpItem> Items { get; }

    public sealed class HiidDto
    {
        public HiidDto(string serialNumber, VersionPascalCaseDto releasePackageVersionPascalCase, string hiidJsonData)
        {
            // The raw JSON text is parsed into an object (a JsonElement under System.Text.Json),
            // so it serializes as nested JSON rather than as an escaped string; invalid JSON
            // throws here.
            HiidProperties = JsonSerializer.Deserialize<object>(hiidJsonData);
            SerialNumber = serialNumber;
            ReleasePackageVersionPascalCase = releasePackageVersionPascalCase;
        }

        [JsonPropertyName("SerialNumber")] public string SerialNumber { get; }

        [JsonPropertyName("ReleasePackageVersion")]
        public VersionPascalCaseDto ReleasePackageVersionPascalCase { get; }

        [JsonPropertyName("HIIDProperties")] public object HiidProperties { get; }
    }
}
