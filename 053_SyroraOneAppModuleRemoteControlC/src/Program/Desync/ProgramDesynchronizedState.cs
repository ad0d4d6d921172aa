using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Module.RemoteControl.Core.Program.Desync;

/// <summary>
/// Whether both instruments run the same program; when not, the side that differs and the
/// program id it is to be synchronized to.
/// </summary>
public sealed record ProgramDesynchronizedState(SynchronizationState State, Side Side, int? IdToBeSynchronizedTo);
