/*
 * Constructs a wrapper bound to one medium session, port, serial number and token. It keeps the
 * update callbacks, the device update manager, the core dump reader and the logger it is given.
 * The constructor calls none of them: it only stores the references and builds an empty action
 * queue and the set of awaited statuses.
 */
using System;
using System.Collections.Concurrent;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface;
using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks
{
    public sealed partial class HalHermetizationWrapper
    {
        /// <summary>
        /// Wraps one update session of one instrument (medium session and port); the statuses that
        /// complete an operation are the three succeeded statuses and Failed.
        /// </summary>
        public HalHermetizationWrapper(
            string mediumSessionId,
            string port,
            string serialNumber,
            Guid token,
            IDeviceUpdateCallbacks callbacks,
            IDeviceUpdateManager halManager,
            ICoreDumpLoggingReader coreDumpLoggingReader,
            ILogging log)
        {
            this.myMediumSessionId = mediumSessionId;
            this.myPort = port;
            this.serialNumber = serialNumber;
            this.token = token;
            this.callbacks = callbacks;
            this.halManager = halManager;
            this.coreDumpLoggingReader = coreDumpLoggingReader;
            this.log = log;
            // Starts empty. A ConcurrentQueue lets actions be added and taken from several threads
            // without extra locking.
            this.errorQueue = new ConcurrentQueue<Action>();
            // A new array is built for each instance, so no two wrappers share the awaited
            // statuses.
            this.statusesToAwait = new[]
            {
                DeviceUpdateStatus.BeginSucceeded,
                DeviceUpdateStatus.ApplyUpdateSucceeded,
                DeviceUpdateStatus.EndSucceeded,
                DeviceUpdateStatus.Failed,
            };
        }
    }
}
