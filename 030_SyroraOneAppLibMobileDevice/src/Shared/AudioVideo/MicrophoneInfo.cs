/*
 * Checks and requests the microphone permission and exposes a stream of grant state. The stream
 * starts with the current check result and then emits a value each time RequestPermission is
 * granted. RequestPermissionIfNeeded checks first and prompts only when the permission is missing.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.AudioVideo;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.AudioVideo
{
    public sealed class MicrophoneInfo : IMicrophoneInfo
    {
        private readonly Permissions.IPermissionHandler _permissionHandler;
        private readonly ISubject<bool> _isPermissionGrantedSubject = new Subject<bool>();
        public IObservable<bool> PermissionGranted { get; }

        public MicrophoneInfo(Permissions.IPermissionHandler permissionHandler)
        {
            _permissionHandler = permissionHandler;
            // The current state is checked once, when the first subscriber arrives, and later
            // subscribers get the latest value replayed. Concat switches to the subject only after
            // that check completes.
            PermissionGranted = Observable.Concat(
                Observable.FromAsync(IsPermissionGranted),
                _isPermissionGrantedSubject)
                .Replay(1).AutoConnect(1);
        }

        public async Task<bool> IsPermissionGranted()
        {
            var status = await _permissionHandler.CheckForPermissionAsync<Microsoft.Maui.ApplicationModel.Permissions.Microphone>();
            return status == PermissionStatus.Granted;
        }

        public async Task<bool> RequestPermission()
        {
            var status = await _permissionHandler.RequestPermissionAsync<Microsoft.Maui.ApplicationModel.Permissions.Microphone>();
            var networkAdapterIsEnabled = status == PermissionStatus.Granted;
            // Only grants are pushed to the stream, so a denied request does not emit false.
            if (networkAdapterIsEnabled)
                _isPermissionGrantedSubject.OnNext(networkAdapterIsEnabled);
            return networkAdapterIsEnabled;
        }

        public async Task<bool> RequestPermissionIfNeeded()
        {
            var isAlreadyGranted = await IsPermissionGranted();
            if (isAlreadyGranted)
                return true;
            var requestResult = await RequestPermission();
            return requestResult;
        }
    }
}
