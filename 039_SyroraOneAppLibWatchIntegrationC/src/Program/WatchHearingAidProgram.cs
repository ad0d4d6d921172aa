/*
 * Describes one hearing aid program with read-only properties set once in the constructor and
 * value equality across all seven of them. Programs from separate sources compare equal only when
 * every field matches. Unlike the sealed sibling types, the class carries the framework's [Open]
 * attribute and is not sealed.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Program;

[Open]
public class WatchHearingAidProgram
{
	public WatchHearingAidProgram(int id, string name, WatchProgramCategory programCategory, bool isBoostable, bool isTinnitus, WatchProgramPresence presence, bool supportsRemoteMic)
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

	public WatchProgramCategory ProgramCategory { get; }

	public bool IsBoostable { get; }

	public bool IsTinnitus { get; }

	public WatchProgramPresence Presence { get; }

	public bool SupportsRemoteMic { get; }

	public override int GetHashCode()
	{
		// Combines the same seven fields Equals compares, so equal programs hash alike; any new
		// field must be added to both.
		return HashCode.Combine(Id, Name, ProgramCategory, IsBoostable, IsTinnitus, Presence, SupportsRemoteMic);
	}

	public override bool Equals(object obj)
	{
		if (obj is WatchHearingAidProgram other)
		{
			// Name is compared with string.Equals, which is ordinal and case-sensitive, and this
			// instance's Name must be non-null for the call.
			return Id.Equals(other.Id) && Name.Equals(other.Name) && ProgramCategory.Equals(other.ProgramCategory) && IsBoostable.Equals(other.IsBoostable) && IsTinnitus.Equals(other.IsTinnitus) && Presence.Equals(other.Presence) && SupportsRemoteMic.Equals(other.SupportsRemoteMic);
		}

		return false;
	}

	public override string ToString()
	{
		// Labels each of the seven properties in constructor order; WatchProgram.ToString uses
		// this text for every available program.
		return $"[i:{Id}, n:{Name}, c:{ProgramCategory}, b:{IsBoostable}, t:{IsTinnitus}, p:{Presence} m:{SupportsRemoteMic}]";
	}
}
