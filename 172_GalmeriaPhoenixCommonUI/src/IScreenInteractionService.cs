using System;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// Blockers that keep the user from working with the screen, each under an id; a target registered under a blocker's id
/// is run on the user's interaction with the blocked screen.
/// </summary>
public interface IScreenInteractionService
{
	void InstallScreenInteractionBlocker(string blockerId);

	void RemoveScreenInteractionBlocker(string blockerId);

	void RegisterScreenInteractionBlockerTarget(Action<object> target, string blockerId);
}
