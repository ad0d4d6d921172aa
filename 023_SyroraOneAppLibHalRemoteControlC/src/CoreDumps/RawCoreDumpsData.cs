/*
 * Immutable bundle of one instrument's core dumps with their identifying data: serial number, Hiid
 * and release package versions, platform target uid, Hiid JSON and collection time. The
 * constructor stores every argument by reference, with no null checks, so the dump sequence is the
 * caller's own object.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.CoreDumps;

public sealed class RawCoreDumpsData
{
    public Version HiidVersion { get; }
    public string SerialNumber { get; }
    public Version ReleasePackageVersion { get; }
    public int EsPlatformTargetUid { get; }
    public string HiidJsonData { get; }
    public IEnumerable<RawCoreDump> CoreDumps { get; }
    public DateTimeOffset CollectionTimestamp { get; }

    public RawCoreDumpsData(Version hiidVersion, string serialNumber, Version releasePackageVersion, int esPlatformTargetUid, string hiidJsonData, IEnumerable<RawCoreDump> coreDumps, DateTimeOffset collectionTimestamp)
    {
        HiidVersion = hiidVersion;
        SerialNumber = serialNumber;
        ReleasePackageVersion = releasePackageVersion;
        EsPlatformTargetUid = esPlatformTargetUid;
        HiidJsonData = hiidJsonData;
        CoreDumps = coreDumps;
        CollectionTimestamp = collectionTimestamp;
    }
}
