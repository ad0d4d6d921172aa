using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.Contracts.ReusableBlocks;
/// <summary>
/// Parameter to kick of turn bluetooth on view. Must be provided to <see cref="TurnBluetoothOnView"/> </summary>
/// <param name="OnBluetoothGiven">Will be called if bluetooth is given</param>
/// <param name="OnSkipRequested">Will be called if allowed to skip</param>
/// <param name="OnBackRequested">Will be called if back event is invoked by user or platform (for example androids' back key)</param>
public record TurnBluetoothOnParameter(Func<Task> OnBluetoothGiven, Func<Task> OnSkipRequested, Func<Task>? OnBackRequested = null);
