/*
 * ProgramDesynchronizedTracker reports matching programs as Unknown, never as Synchronized.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Program.Desync;

public enum SynchronizationState
{
    Unknown,
    Synchronized,
    Desynchronized
}
