/*
 * Immutable records that hold a parsed Basic Audio Announcement: an endpoint with its subgroups,
 * each with its codec id, LTV items and BIS entries.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Ltv;

public sealed record BroadcastAudioSourceEndpoint(AuracastLtvTypes Key,
    byte[] Value,
    int PresentationDelay,
    int SubgroupCount,
    List<Subgroup> Subgroups) : LtvItem(Key, Value)
{
    public int PresentationDelay { get; init; } = PresentationDelay;
    /// <summary>
    /// ParseBase fills this from the count byte, which matches Subgroups.Count.
    /// </summary>
    public int SubgroupCount { get; init; } = SubgroupCount;
    public List<Subgroup> Subgroups { get; init; } = Subgroups;
}

/// <summary>
/// Built from metadata alone, this has BisCount -1, a null CodecId and empty lists.
/// </summary>
public sealed record Subgroup(int BisCount,
    CodecId CodecId,
    List<BaseItem> CodecData,
    List<BaseItem> CodecMeta,
    List<BisEntry> BisEntries);

public sealed record CodecId(int Id,
    int Cid,
    int Vid);
