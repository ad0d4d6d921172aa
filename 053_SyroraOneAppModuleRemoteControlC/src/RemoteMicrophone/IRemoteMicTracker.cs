/*
 * Exposes the phone microphone's remote state as a stream of changes.
 */
using System;

namespace Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;

public interface IRemoteMicTracker
{
    IObservable<RemoteMicState> RemoteMicChangedObservable { get; }
}
