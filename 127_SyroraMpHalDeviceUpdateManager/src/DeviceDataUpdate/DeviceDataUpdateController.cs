/*
 * Runs device data update chip commands against one session and port through the chip service and
 * turns the results into the update manager's types. Each query builds a command, executes it,
 * checks that the returned object is the same command type, and reads its result; any failure is
 * logged and rethrown. Applying a package also reports status steps through the event handler.
 * While the command runs, a callbacks object stays subscribed to the chip service so that chip
 * errors during the install reach the same handler. The handler and callbacks come from the
 * six-argument constructor or from GetControllerWithEventCallbackHandler.
 */
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands.DeviceDataUpdate;
using Syrora.MpHal.DeviceUpdateManager.Common;
using Syrora.MpHal.LoggingInterface;
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdate
{
    /// <summary>
    /// Device Data Update
    /// Chip communication and collecting data for Device Data Update
    /// </summary>
    internal sealed class DeviceDataUpdateController : IDeviceDataUpdateController
    {
        private readonly IChipService chipService;
        private readonly ILogger logger;
        private readonly string port;
        private readonly string mediumSessionId;

        /// <summary>
        /// Not readonly because GetControllerWithEventCallbackHandler replaces this field and the
        /// handler on an existing instance; the four-argument constructor leaves both unset.
        /// </summary>
        private IChipCallbacks chipCallbacks;
        private IDeviceDataUpdateEventCallbackHandler deviceDataUpdateEventCallbackHandler;

        /// <summary>
        /// Query-only construction: the handler and callbacks stay null until
        /// GetControllerWithEventCallbackHandler is called.
        /// </summary>
        public DeviceDataUpdateController(string mediumSessionId, string port, IChipService chipService, ILoggerProvider loggerProvider)
        {
            if (string.IsNullOrEmpty(mediumSessionId))
            {
                throw new ArgumentNullException(nameof(mediumSessionId));
            }

            if (string.IsNullOrEmpty(port))
            {
                throw new ArgumentNullException(nameof(port));
            }

            this.chipService = chipService ?? throw new ArgumentNullException(nameof(chipService));
            this.mediumSessionId = mediumSessionId;
            this.port = port;

            // A null logger provider is allowed; every log call uses ?. so logging is then
            // skipped. The logger is named by the full type name.
            this.logger = loggerProvider?.GetLogger(GetType().ToString());
        }

        public DeviceDataUpdateController(string mediumSessionId, string port, IChipService chipService, IChipCallbacks chipCallbacks, IDeviceDataUpdateEventCallbackHandler deviceDataUpdateEventCallbackHandler, ILoggerProvider loggerProvider)
        {
            if (string.IsNullOrEmpty(mediumSessionId))
            {
                throw new ArgumentNullException(nameof(mediumSessionId));
            }

            if (string.IsNullOrEmpty(port))
            {
                throw new ArgumentNullException(nameof(port));
            }

            this.mediumSessionId = mediumSessionId;
            this.port = port;
            this.chipService = chipService ?? throw new ArgumentNullException(nameof(chipService));
            this.deviceDataUpdateEventCallbackHandler = deviceDataUpdateEventCallbackHandler ?? throw new ArgumentNullException(nameof(deviceDataUpdateEventCallbackHandler));
            this.chipCallbacks = chipCallbacks ?? throw new ArgumentNullException(nameof(chipCallbacks));

            this.logger = loggerProvider?.GetLogger(GetType().ToString());
        }

        /// <summary>
        /// Changes this instance instead of creating a new one. It swaps in the handler, builds a
        /// fresh callbacks object bound to the same session, port and new handler, and returns this
        /// same controller. The manager's AddOrUpdate relies on this to reuse a cached controller
        /// for an apply.
        /// </summary>
        public IDeviceDataUpdateController GetControllerWithEventCallbackHandler(IDeviceDataUpdateEventCallbackHandler deviceDataUpdateEventCallbackHandler)
        {
            this.deviceDataUpdateEventCallbackHandler = deviceDataUpdateEventCallbackHandler;
            this.chipCallbacks = new DeviceDataUpdateChipCallbacks(this.mediumSessionId, this.port, this.deviceDataUpdateEventCallbackHandler);

            return this;
        }

        public async Task<IReadOnlyDictionary<string, object>> GetCurrentDeviceDataUpdatePackageAsync(PackageCategory packageCategory)
        {
            this.logger?.Debug(logMessage: nameof(this.GetCurrentDeviceDataUpdatePackageAsync));

            try
            {
                var chipCommand = new GetCurrentDeviceDataUpdatePackageChipCommand()
                {
                    PackageCategory = Converters.Convert(packageCategory)
                };
                // ConfigureAwait(false) keeps the continuation off any captured context. The
                // pattern match below sends a null result or any other command type to the
                // InvalidOperationException.
                var executedCommand = await this.chipService.ExecuteChipCommandAsync(this.mediumSessionId, this.port, chipCommand).ConfigureAwait(false);
                if (executedCommand is GetCurrentDeviceDataUpdatePackageChipCommand completedChipCommand)
                {
                    return completedChipCommand.Data;
                }

                throw new InvalidOperationException($"Operation {nameof(this.GetCurrentDeviceDataUpdatePackageAsync)} did not retrieve anything");
            }
            catch (Exception exception)
            {
                // The InvalidOperationException thrown above is also caught here, so every failure
                // is logged once and then rethrown by throw; with its original stack.
                this.logger?.Error($"{nameof(this.GetCurrentDeviceDataUpdatePackageAsync)} failed", exception);
                throw;
            }
        }

        public async Task<DeviceDataStatus> GetDeviceDataUpdateStatusAsync()
        {
            this.logger?.Debug(logMessage: nameof(this.GetDeviceDataUpdateStatusAsync));

            try
            {
                var chipCommand = new GetDeviceDataUpdateStatusChipCommand();
                var executedCommand = await this.chipService.ExecuteChipCommandAsync(this.mediumSessionId, this.port, chipCommand).ConfigureAwait(false);
                if (executedCommand is GetDeviceDataUpdateStatusChipCommand completedChipCommand)
                {
                    // The chip's update status is mapped to the manager's enum by Converters; the
                    // token is copied through.
                    return new DeviceDataStatus
                    {
                        UpdateToken = completedChipCommand.UpdateToken,
                        DeviceDataUpdateStatus = Converters.Convert(completedChipCommand.DeviceDataUpdateStatus)
                    };
                }

                throw new InvalidOperationException($"{nameof(this.GetDeviceDataUpdateStatusAsync)} did not retrieve anything");
            }
            catch (Exception exception)
            {
                this.logger?.Error($"{nameof(this.GetDeviceDataUpdateStatusAsync)} failed", exception);
                throw;
            }
        }

        public async Task ApplyDeviceDataUpdatePackageAsync(Guid updateToken, DeviceDataUpdatePackage updatePackage, PackageCategory packageCategory)
        {
            this.logger?.Debug(logMessage: nameof(this.ApplyDeviceDataUpdatePackageAsync));

            try
            {
                // On success, listeners see the statuses in the order Validating, Installing,
                // Applying. On any exception they see Failed in place of Applying, and the
                // exception is rethrown.
                this.deviceDataUpdateEventCallbackHandler.UpdateStatusChanged(this.mediumSessionId, this.port, DeviceDataUpdateStatus.Validating);
                // Subscribing before the command runs lets CommunicationError callbacks for this
                // session and port reach the handler while the package is installed.
                this.chipService.Subscribe(this.mediumSessionId, this.chipCallbacks);
                this.deviceDataUpdateEventCallbackHandler.UpdateStatusChanged(this.mediumSessionId, this.port, DeviceDataUpdateStatus.Installing);

                var chipCommand = new ApplyDeviceDataUpdatePackageChipCommand()
                {
                    UpdateToken = updateToken,
                    DeviceUpdatePackage = PackageHelper.ExtractPackage(updatePackage.UpdatePackageJson),
                    PackageCategory = Converters.Convert(packageCategory)
                };
                await this.chipService.ExecuteChipCommandAsync(this.mediumSessionId, this.port, chipCommand).ConfigureAwait(false);
                this.deviceDataUpdateEventCallbackHandler.UpdateStatusChanged(this.mediumSessionId, this.port, DeviceDataUpdateStatus.Applying);
            }
            catch (Exception exception)
            {
                this.logger?.Error($"{nameof(this.ApplyDeviceDataUpdatePackageAsync)} failed", exception);
                this.deviceDataUpdateEventCallbackHandler.UpdateStatusChanged(this.mediumSessionId, this.port, DeviceDataUpdateStatus.Failed);
                throw;
            }
            finally
            {
                // Runs on success and failure alike, so the callbacks object does not stay
                // subscribed after the call.
                this.chipService.Unsubscribe(this.mediumSessionId, this.chipCallbacks);
            }
        }


        public async Task<int> GetKeyIdAsync()
        {
            this.logger?.Debug(logMessage: nameof(this.GetKeyIdAsync));
            try
            {
                var chipCommand = new GetKeyIdChipCommand();
                var executedCommand = await this.chipService.ExecuteChipCommandAsync(this.mediumSessionId, this.port, chipCommand).ConfigureAwait(false);
                if (executedCommand is GetKeyIdChipCommand completedChipCommand)
                {
                    // Returns the key id read from the chip; failures follow the same
                    // log-and-rethrow path as the other queries.
                    return completedChipCommand.KeyId;
                }

                throw new InvalidOperationException($"{nameof(this.GetKeyIdAsync)} did not retrieve anything");
            }
            catch (Exception exception)
            {
                this.logger?.Error($"{nameof(this.GetKeyIdAsync)} failed", exception);
                throw;
            }
        }
    }
}
