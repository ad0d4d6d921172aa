using System.Reactive.Linq;
using Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;

namespace Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;

/// <summary>
/// The state of the phone's remote microphone as the phone reports its changes.
/// </summary>
internal sealed class RemoteMicTracker : IRemoteMicTracker
{
    private readonly IRemoteMicrophoneManager _remoteMicrophoneManager;

    public RemoteMicTracker(IRemoteMicrophoneManager remoteMicrophoneManager)
    {
        _remoteMicrophoneManager = remoteMicrophoneManager;
    }

    public IObservable<RemoteMicState> RemoteMicChangedObservable =>
        _remoteMicrophoneManager.StateChangedObservable.Select(state => new RemoteMicState(state.State));
}
