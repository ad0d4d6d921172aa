/*
 * Builds controllers for a session id and port pair. One chip service and one logger provider are
 * shared across all of them; the chip service is required and the logger provider may be null.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.LoggingInterface;
using System;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdate
{
    /// <summary>
    /// Device data update controller factory
    /// Creates controllers for Device data update operations
    /// </summary>
    internal sealed class DeviceDataUpdateControllerFactory : IDeviceDataUpdateControllerFactory
    {
        private readonly ILoggerProvider loggerProvider;
        private readonly IChipService chipService;

        public DeviceDataUpdateControllerFactory(IChipService chipService, ILoggerProvider loggerProvider)
        {
            this.loggerProvider = loggerProvider;
            this.chipService = chipService ?? throw new ArgumentNullException(nameof(chipService));
        }

        public IDeviceDataUpdateController Create(string mediumSessionId, string port)
        {
            // Query controller, created with no event handler and no chip callbacks.
            return new DeviceDataUpdateController(mediumSessionId, port, this.chipService, this.loggerProvider);
        }

        public IDeviceDataUpdateController Create(string mediumSessionId, string port, IDeviceDataUpdateEventCallbackHandler deviceDataUpdateEventCallbackHandler)
        {
            // The callbacks object is bound to the same session, port and handler as the
            // controller, so chip errors during an apply reach that handler. A null or empty
            // session or port throws here, before the controller is built.
            var deviceDataUpdateChipCallbacks = new DeviceDataUpdateChipCallbacks(mediumSessionId, port, deviceDataUpdateEventCallbackHandler);

            return new DeviceDataUpdateController(mediumSessionId, port, this.chipService, deviceDataUpdateChipCallbacks, deviceDataUpdateEventCallbackHandler, this.loggerProvider);
        }
    }
}
