using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.Contracts.Troubleshooting;

/// <summary>
/// Invoke a callback depending on the troubleshooting outcome.
/// It is not guaranteed that any of these callbacks are invoked.
/// Default case is that the user tried to troubleshoot successfully.
/// </summary>
public record TroubleshootingNotifications(
	Func<Task>? OnFinishedWithNoAction = null,
	Func<Task>? OnFinishedWithRestartHIsAction = null,
	Func<Task>? OnFinishedWithTryWithoutHIsAction = null,
	Func<Task>? OnFinishedWithUnpairAction = null,
	Func<Task>? OnFinishedWithUse1HaAction = null
);
