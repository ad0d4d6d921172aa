using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.Contracts.PairingFlow;

/// <summary>
///  Parameters needed for the return of pairing flow.
/// </summary>
public sealed record PairingFlowCallbacks(
	Func<Task>? PairingFlowCompletionHandler,
	bool RemovePairedDevices = false,
	bool IsForcePairingViaSupportFlow = false,
	bool IsEntryPointFlow = false
);
