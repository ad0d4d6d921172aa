/*
 * Wraps the shared CosmosDeviceManager singleton so that its device operations run only after the
 * wireless programmer has been set up through the injected synchronization object. Event
 * subscriptions are forwarded to the singleton's own events, so handlers live there rather than on
 * this instance. Initialize logs a setup failure and then rethrows it, and logging is optional and
 * created lazily.
 */
using System;
using System.Collections.Generic;
using Galmeria.Cosmos;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.HardwareAbstraction.CosmosDevicesManagerInterface;

namespace Galmeria.Phoenix.HardwareAbstraction.CosmosDevicesManager
{
    /// <summary>
    /// Cosmos implementation of <see cref="ICosmosDevicesManager"/>.
    /// </summary>
    internal class CosmosDevicesManager : ICosmosDevicesManager, ILoggable
    {
        private readonly IWirelessProgrammerSynchronization wirelessProgrammerSynchronization;

        /// <summary>
        /// May be null when no logger is passed to the constructor, and the logger is only created
        /// on its first use.
        /// </summary>
        private readonly Lazy<ILogging<CosmosDevicesManager>> logging;

        /// <summary>
        /// Gets the logging target.
        /// </summary>
        public ILogging Logging
        {
            get
            {
                // Yields null when the constructor received no logger.
                return logging?.Value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CosmosDevicesManager"/> class.
        /// </summary>
        /// <param name="wirelessProgrammerSynchronization">The object used to synchronize the WL Programmer initialization.</param>
        /// <param name="logging">The logging object.</param>
        public CosmosDevicesManager(IWirelessProgrammerSynchronization wirelessProgrammerSynchronization, Lazy<ILogging<CosmosDevicesManager>> logging = null)
        {
            this.wirelessProgrammerSynchronization = wirelessProgrammerSynchronization;
            this.logging = logging;
        }

        /// <inheritdoc/>
        public void Initialize()
        {
            try
            {
                wirelessProgrammerSynchronization.EnsureInitialized();
            }
            catch (Exception caughtException)
            {
                this.Log().Error($"Unable to initialize instance. ", caughtException);
                // Rethrowing keeps the original exception and stack trace for the caller after it
                // has been logged.
                throw;
            }
        }

        /// <inheritdoc/>
        public event EventHandler<EventArgs<ICosmosDevice>> DeviceArrived
        {
            add
            {
                wirelessProgrammerSynchronization.EnsureInitialized();
                // The handler is attached to the shared singleton, so removing it needs the same
                // delegate instance.
                CosmosDeviceManager.Instance.DeviceArrived += value;
            }
            remove
            {
                wirelessProgrammerSynchronization.EnsureInitialized();
                CosmosDeviceManager.Instance.DeviceArrived -= value;
            }
        }

        /// <inheritdoc/>
        public event EventHandler<EventArgs<ICosmosDevice>> DeviceRemoved
        {
            add
            {
                wirelessProgrammerSynchronization.EnsureInitialized();
                CosmosDeviceManager.Instance.DeviceRemoved += value;
            }
            remove
            {
                wirelessProgrammerSynchronization.EnsureInitialized();
                CosmosDeviceManager.Instance.DeviceRemoved -= value;
            }
        }

        /// <inheritdoc/>
        public void StartDetecting()
        {
            // When setup has already run, this asks the singleton for attached devices; otherwise
            // it only runs setup and does not query devices.
            if (wirelessProgrammerSynchronization.Initialized)
            {
                CosmosDeviceManager.Instance.GetAttachedDevices();
            }
            else
            {
                wirelessProgrammerSynchronization.EnsureInitialized();
            }
        }

        /// <inheritdoc/>
        public IEnumerable<ICosmosDevice> GetAttachedDevices()
        {
            wirelessProgrammerSynchronization.EnsureInitialized();
            // The sequence comes directly from the singleton.
            return CosmosDeviceManager.Instance.GetAttachedDevices();
        }
    }
}
