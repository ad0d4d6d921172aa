/*
 * Keeps blocker ids and the callbacks registered under them, with one lock on the blocker set also
 * guarding the target map; targets are only stored here and never invoked.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// Keeps the installed blockers and their targets; removing a blocker drops the targets registered under its id.
/// </summary>
[Export(typeof(IScreenInteractionService), IsSingleton = true)]
public class ScreenInteractionService : IScreenInteractionService
{
	private readonly HashSet<string> blockers = new HashSet<string>();
	private readonly Dictionary<string, List<Action<object>>> targets = new Dictionary<string, List<Action<object>>>();

	public void InstallScreenInteractionBlocker(string blockerId)
	{
		lock (blockers)
		{
			// Installing an id that is already installed leaves the set unchanged.
			blockers.Add(blockerId);
		}
	}

	public void RemoveScreenInteractionBlocker(string blockerId)
	{
		lock (blockers)
		{
			blockers.Remove(blockerId);
			targets.Remove(blockerId);
		}
	}

	public void RegisterScreenInteractionBlockerTarget(Action<object> target, string blockerId)
	{
		lock (blockers)
		{
			// Targets can be registered under an id that was never installed; the first
			// registration for an id creates its list.
			if (!targets.TryGetValue(blockerId, out var list))
			{
				targets[blockerId] = list = new List<Action<object>>();
			}

			list.Add(target);
		}
	}
}
