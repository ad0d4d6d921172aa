/*
 * Two in-memory maps from string ids to coachmark controls and to their target controls. Adding
 * under an existing id replaces the earlier entry. Removal searches by reference for the first
 * entry holding the given object.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI;

[Export(new [] { typeof(ICoachmarkRegistry) }, IsSingleton = true)]
public class CoachmarkRegistry : ICoachmarkRegistry
{
	private readonly Dictionary<string, ICoachmarkControl> coachmarks = new();
	private readonly Dictionary<string, ICoachmarkTargetControl> coachmarkTargets = new();

	public void AddCoachmark(string id, ICoachmarkControl coachmark)
	{
		this.coachmarks[id] = coachmark;
	}

	// The parameter is typed object, so == compares references. An unregistered object leaves the
	// map unchanged. Only the first matching key is removed, so an instance stored under two ids
	// keeps its other entry.
	public void RemoveCoachmark(object coachmark)
	{
		string keyToRemove = null;
		foreach (var kvp in this.coachmarks)
		{
			if (kvp.Value == coachmark)
			{
				keyToRemove = kvp.Key;
				break;
			}
		}

		if (keyToRemove != null)
		{
			this.coachmarks.Remove(keyToRemove);
		}
	}

	// Like Dictionary.TryGetValue, this throws ArgumentNullException for a null id.
	public bool TryGetCoachmark(string id, out ICoachmarkControl coachmarkt) => coachmarks.TryGetValue(id, out coachmarkt);

	public void AddCoachmarkTarget(string id, ICoachmarkTargetControl coachmarkTarget) => coachmarkTargets[id] = coachmarkTarget;

	public void RemoveCoachmarkTarget(object coachmarkTarget)
	{
		string keyToRemove = null;
		foreach (var kvp in this.coachmarkTargets)
		{
			if (kvp.Value == coachmarkTarget)
			{
				keyToRemove = kvp.Key;
				break;
			}
		}

		if (keyToRemove != null)
		{
			this.coachmarkTargets.Remove(keyToRemove);
		}
	}

	public bool TryGetCoachmarkTarget(string id, out ICoachmarkTargetControl coachmarkTarget) => coachmarkTargets.TryGetValue(id, out coachmarkTarget);
}
