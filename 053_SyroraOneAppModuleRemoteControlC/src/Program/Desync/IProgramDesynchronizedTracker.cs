/*
 * Contract for a stream of program synchronization states between the two instruments.
 */
using System;

namespace Syrora.OneApp.Module.RemoteControl.Core.Program.Desync;

public interface IProgramDesynchronizedTracker
{
    IObservable<ProgramDesynchronizedState> ProgramStateObservable { get; }
}
