/*
 * Describes one hearing-aid program as the watch sees it: id, name, category, boost and tinnitus
 * flags, presence and remote-mic support, all fixed at construction. Equality and hashing cover
 * all seven properties, so two programs match only when every property matches. Sequences of these
 * programs can then be compared element by element.
 */
using System;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

[Open]
public class WatchHearingAidProgram
{
    public WatchHearingAidProgram(
        int id,
        string name,
        ProgramCategory programCategory,
        bool isBoostable,
        bool isTinnitus,
        ProgramPresence presence,
        bool supportsRemoteMic)
    {
        Id = id;
        Name = name;
        ProgramCategory = programCategory;
        IsBoostable = isBoostable;
        IsTinnitus = isTinnitus;
        Presence = presence;
        SupportsRemoteMic = supportsRemoteMic;
    }

    public int Id { get; }
    public string Name { get; }
    public ProgramCategory ProgramCategory { get; }
    public bool IsBoostable { get; }
    public bool IsTinnitus { get; }
    public ProgramPresence Presence { get; }
    public bool SupportsRemoteMic { get; }

    public override int GetHashCode()
    {
        // Combines the same seven properties that Equals checks, so programs that compare equal
        // also hash equal; a property added to one must be added to the other.
        return HashCode.Combine(Id, Name, ProgramCategory, IsBoostable, IsTinnitus, Presence, SupportsRemoteMic);
    }

    public override bool Equals(object obj)
    {
        if (obj is WatchHearingAidProgram other)
        {
            return Id.Equals(other.Id) &&
                   Name.Equals(other.Name) &&
                   ProgramCategory.Equals(other.ProgramCategory) &&
                   IsBoostable.Equals(other.IsBoostable) &&
                   IsTinnitus.Equals(other.IsTinnitus) &&
                   Presence.Equals(other.Presence) &&
                   SupportsRemoteMic.Equals(other.SupportsRemoteMic);
        }
        return false;
    }
    
    public override string ToString()
    {
        // The short keys i, n, c, b, t, p and m label id, name, category, boostable, tinnitus,
        // presence and remote mic, in constructor order.
        return $"[i:{Id}, n:{Name}, c:{ProgramCategory}, b:{IsBoostable}, t:{IsTinnitus}, p:{Presence} m:{SupportsRemoteMic}]";
    }
}
