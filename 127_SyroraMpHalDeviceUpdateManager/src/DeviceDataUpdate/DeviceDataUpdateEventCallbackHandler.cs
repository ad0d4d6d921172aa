/*
 * Turns update errors and status changes into .NET events. Each event is raised through the
 * external callback wrapper, keyed by port, instead of being invoked directly. Controllers and
 * chip callbacks call into this handler, and the manager subscribes to its two events.
 */
using System;
using Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdate
{
    internal sealed class DeviceDataUpdateEventCallbackHandler : IDeviceDataUpdateEventCallbackHandler
    {
        public event EventHandler<DeviceDataUpdateErrorEventArgs> DeviceDataUpdateError;

        private readonly IExternalCallbackWrapper externalCallbackWrapper;

        public DeviceDataUpdateEventCallbackHandler(IExternalCallbackWrapper externalCallbackWrapper)
        {
            this.externalCallbackWrapper = externalCallbackWrapper;
        }

        public void UpdateError(string mediumSessionId, string port, string errorId, string infoMessage)
        {
            // The event is read inside the lambda, so the subscribers present when the wrapper
            // runs it are the ones invoked; with no subscribers nothing happens.
            this.externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                DeviceDataUpdateError?.Invoke(this, new DeviceDataUpdateErrorEventArgs(mediumSessionId, port, errorId, infoMessage));
            });
        }

        public event EventHandler<DeviceDataUpdateStatusChangedEventArgs> DeviceDataUpdateStatusChanged;

        public void UpdateStatusChanged(string mediumSessionId, string port, DeviceDataUpdateStatus status)
        {
            this.externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                DeviceDataUpdateStatusChanged?.Invoke(this, new DeviceDataUpdateStatusChangedEventArgs(mediumSessionId, port, status));
            });
        }
    }
}
