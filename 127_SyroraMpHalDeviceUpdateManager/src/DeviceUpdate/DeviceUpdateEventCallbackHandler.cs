/*
 * Re-exposes device update errors, status changes and progress as .NET events. Each event is
 * raised inside a callback handed to the external callback wrapper with the event's port, so
 * subscribers run however that wrapper runs callbacks for the port.
 */
using Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate
{
    using System;

    internal class DeviceUpdateEventCallbackHandler : IDeviceUpdateEventCallbackHandler
    {
        private readonly IExternalCallbackWrapper externalCallbackWrapper;

        public DeviceUpdateEventCallbackHandler(IExternalCallbackWrapper externalCallbackWrapper)
        {
            this.externalCallbackWrapper = externalCallbackWrapper;
        }

        /// <summary>
        /// The events may have no subscribers. Each raise uses ?.Invoke, so it then does nothing.
        /// </summary>
        public event EventHandler<UpdateErrorEventArgs>? DeviceUpdateError;

        public event EventHandler<UpdateStatusChangedEventArgs>? DeviceUpdateStatusChanged;

        public event EventHandler<UpdateProgressChangedEventArgs>? DeviceUpdateProgressChanged;

        public void UpdateError(UpdateErrorEventArgs args)
        {
            externalCallbackWrapper.RaiseCallbacks(
                args.Port,
                () =>
                {
                    // The handler is read when the wrapper runs the lambda, not when UpdateError
                    // is called. Only subscribers present at that moment are invoked.
                    DeviceUpdateError?.Invoke(this, args);
                });
        }

        public void UpdateStatusChanged(UpdateStatusChangedEventArgs args)
        {
            externalCallbackWrapper.RaiseCallbacks(
                args.Port,
                () =>
                {
                    // Same pattern as UpdateError: the event is raised through the wrapper for the
                    // port in args.
                    DeviceUpdateStatusChanged?.Invoke(this, args);
                });
        }

        public void UpdateProgressChanged(UpdateProgressChangedEventArgs args)
        {
            externalCallbackWrapper.RaiseCallbacks(
                args.Port,
                () =>
                {
                    // Progress events go through the same wrapper and port routing as the status
                    // and error events.
                    DeviceUpdateProgressChanged?.Invoke(this, args);
                });
        }
    }
}
