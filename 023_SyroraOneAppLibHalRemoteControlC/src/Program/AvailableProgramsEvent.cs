/*
 * Event that carries only a side, with no program data.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;

public sealed class AvailableProgramsEvent(Side side) : HiEvent(side);
