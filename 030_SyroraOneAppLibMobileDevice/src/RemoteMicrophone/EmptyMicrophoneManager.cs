/*
 * Stands in for remote microphone support where it does not exist. It reports unsupported and
 * inactive, emits no state changes, treats Stop as successful, and throws NotSupportedException
 * from PickRoute and Start.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.MobileDevice.RemoteMicrophone
{
    internal sealed class EmptyMicrophoneManager : IRemoteMicrophoneManager
    {
        public bool IsSupported()
        {
            return false;
        }

        public bool IsActive => false;

        public Task<bool> PickRoute()
        {
            throw new NotSupportedException("RemoteMic is supported only on iPhone");
        }

        public Task<RemoteMicError?> Start()
        {
            throw new NotSupportedException("RemoteMic is supported only on iPhone");
        }

        public bool Stop()
        {
            // Stop reports success even though nothing was started, so callers can stop
            // unconditionally.
            return true;
        }

        public IObservable<RemoteMicrophoneState> StateChangedObservable => Observable.Empty<RemoteMicrophoneState>();
    }
}
