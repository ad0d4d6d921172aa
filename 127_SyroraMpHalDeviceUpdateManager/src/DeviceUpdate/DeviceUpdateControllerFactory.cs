/*
 * Builds one controller per session and port, each paired with a new mediator that shares the same
 * chip service and event callback handler.
 */
using System;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate
{
    internal class DeviceUpdateControllerFactory : IDeviceUpdateControllerFactory
    {
        private readonly IChipService chipService;
        private readonly ILoggerProvider logging;

        public DeviceUpdateControllerFactory(
            IChipService chipService,
            ILoggerProvider loggerProvider)
        {
            // The logger provider is not checked for null. The controller then logs nothing.
            logging = loggerProvider;
            this.chipService = chipService ?? throw new ArgumentNullException(nameof(chipService));
        }

        public IDeviceUpdateController Create(string mediumSessionId, string port,
            IDeviceUpdateEventCallbackHandler deviceUpdateEventCallbackHandler)
        {
            var manager = new DeviceUpdateMediator(mediumSessionId, port, chipService,
                deviceUpdateEventCallbackHandler);

            return new DeviceUpdateController(mediumSessionId, port, chipService, manager, logging);
        }
    }
}
