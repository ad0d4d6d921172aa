/*
 * Keeps one port controller per port name and routes each per-port call to it, so a derived medium
 * controller only has to create port controllers and supply scanning, initialization and version
 * checks. ConnectAsync is the only place that stores a port controller, and it does so only after
 * that controller connects. DisconnectAsync removes, disconnects and disposes a controller, and
 * Dispose disposes those still held. Reads and sends go through ExecuteOperationAsync, which turns
 * a missing or disconnected port, or a thrown exception, into a response status and reports
 * CommunicationError through the overridable SetControllerStateAsync. Medium properties live in a
 * second dictionary that UpdateMediumProperties adds to or changes.
 */
using Syrora.MpHal.LoggingInterface;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common
{
    public abstract class MediumControllerBase : IMediumController, IDisposable
    {
        protected readonly ILoggerProvider LoggerProvider;

        /// <summary>
        /// Private and keyed by port name, so ConnectAsync is the only writer and DisconnectAsync
        /// the only remover of entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, IMediumPortController> portControllers = new();
        /// <summary>
        /// Protected, so derived classes can write entries directly and skip the read-only check
        /// that UpdateMediumProperties applies.
        /// </summary>
        protected readonly ConcurrentDictionary<string, MediumProperty> mediumProperties = new();
        private bool disposed;

        protected MediumControllerBase(ILoggerProvider loggerProvider)
        {
            LoggerProvider = loggerProvider;
            // Named after the runtime type, so a derived controller logs under its own class name;
            // with no provider the logger is null, which is why every log call below uses Logger?.
            this.Logger = loggerProvider?.GetLogger(this.GetType().ToString());
        }

        protected ILogger Logger { get; }

        public IGattMediumNotify GattNotify { get; set; }

        public IRemoteMediumNotify RemoteMediumNotify { get; set; }

        public string ConnectionId { get; set; }

        public virtual IReadOnlyDictionary<string, MediumProperty> MediumProperties
        {
            get
            {
                return this.mediumProperties;
            }
        }

        /// <summary>
        /// An unknown port reports false instead of throwing, so callers can probe any port name.
        /// </summary>
        public Task<bool> IsConnectedAsync(string port)
        {
            if (this.portControllers.TryGetValue(port, out var portController))
            {
                return portController.IsConnectedAsync();
            }

            return Task.FromResult(false);
        }

        /// <summary>
        /// Bonding is changed by the port controller of the port; an unknown port cannot be bonded.
        /// </summary>
        public Task UpdateBondingAsync(string port, BondingOption bondingOption)
        {
            // Unlike IsConnectedAsync, an unknown port is an error here rather than a false
            // result.
            if (this.portControllers.TryGetValue(port, out var portController))
            {
                return portController.UpdateBondingAsync(bondingOption);
            }

            throw new InvalidOperationException($"No port controller for port {port}.");
        }

        /// <summary>
        /// Returns true only when a connect was attempted and succeeded; false means already
        /// connected, no controller could be created, or the connect failed.
        /// </summary>
        public async Task<bool> ConnectAsync(string port, ConnectOptions connectOptions = null)
        {
            if (this.portControllers.TryGetValue(port, out var portController))
            {
                var isAlreadyConnected = await portController.IsConnectedAsync().ConfigureAwait(false);
                // An already connected port gives false, so the result alone does not tell
                // "already connected" apart from a failed connect.
                if (isAlreadyConnected)
                {
                    // No need to connect
                    return false;
                }

                // No controller may be present if Device is disconnected unexpedtedly e.g. BLE timeout is happens, but still connection can be re-initiated 
                return await portController.ConnectAsync(connectOptions).ConfigureAwait(false);
            }

            // A port with no entry gets a new controller, which is kept only if its connect
            // succeeds.
            portController = await this.CreatePortControllerAsync(port).ConfigureAwait(false);
            
            if (portController == null)
            {
                // A derived factory may return null, which counts as a failed connect rather than
                // an exception.
                return false;
            }

            var connectionSucceed = await portController.ConnectAsync(connectOptions).ConfigureAwait(false);
            if (connectionSucceed)
            {
                // TryAdd fails only if another call stored a controller for the same port after
                // the lookup above; that case raises a MediumException.
                if (this.portControllers.TryAdd(port, portController))
                {
                    Logger?.Debug(() => $"Added a port to portcontroller: {port}");
                }
                else
                {
                    throw new MediumException(ErrorId.General, false, $"Add to port {port} to Port Controllers collection failed. Unexpected state.");
                }
            }
            else
            {
                Logger?.Debug(() => $"Connect to port {port} failed. Dispose port controller.");
                // A failed controller is disposed and never stored, so the next ConnectAsync for
                // this port starts over with a new one.
                portController.Dispose();
            }
            
            return connectionSucceed;
        }

        public async Task<bool> DisconnectAsync(string port)
        {
            // The entry is removed before disconnecting, so other calls already see the port as
            // unknown while it closes; the controller is disposed even when its disconnect returns
            // false.
            if (this.portControllers.TryRemove(port, out var portController))
            {
                Logger?.Debug(() => $"Removed a port from portcontroller: {port}");
                var closingSucceeded = await portController.DisconnectAsync().ConfigureAwait(false);

                portController.Dispose();

                return closingSucceeded;
            }

            // Disconnecting an unknown port is not an error and returns false.
            return false;
        }

        public Task<MediumResponse> ReadDetectionInfoAsync(string port, byte[] payload)
        {
            // The lambda only fills Data; ExecuteOperationAsync sets Status and StatusDescription,
            // including on failure.
            return this.ExecuteOperationAsync<MediumResponse>(
                port,
                async (portController, response) =>
                {
                    response.Data = await portController.ReadDetectInfoAsync(payload).ConfigureAwait(false);
                });
        }

        public Task<MediumResponse> ReadIdentificationAsync(string port, int readSize)
        {
            return this.ExecuteOperationAsync<MediumResponse>(
                port,
                async (portController, response) =>
                {
                    response.Data = await portController.ReadIdentificationAsync(readSize).ConfigureAwait(false);
                });
        }

        public Task<MediumResponse> SendReceiveAsync(string port, byte[] writeData, int readSize)
        {
            return this.ExecuteOperationAsync<MediumResponse>(
                port,
                async (portController, response) =>
                {
                    response.Data = await portController.SendReceiveAsync(writeData, readSize).ConfigureAwait(false);
                });
        }

        /// <summary>
        /// Default does nothing; derived controllers override it when reinitialization needs work.
        /// </summary>
        public virtual Task ReinitializeAsync(MediumConnection mediumConnection)
        {
            return Task.CompletedTask;
        }

        public virtual Task CloseAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Throws for an unknown port instead of returning a failure response, and does not ask the
        /// controller whether it is still connected.
        /// </summary>
        public Task<IReadOnlyDictionary<string, string>> ReadGattCharacteristicsAsync(string port)
        {
            if (this.portControllers.TryGetValue(port, out var portController))
            {
                return portController.ReadGattCharacteristicsAsync();
            }

            throw new MediumException("Not connected");
        }

        public Task<GattServicesMediumResponse> GetGattServiceUidsAsync(string port)
        { 
            return this.ExecuteOperationAsync<GattServicesMediumResponse>(
                port,
                async (portController, response) =>
                {
                    response.GattServicesUids = await portController.GetGattServiceUidsAsync().ConfigureAwait(false);
                });
        }

        public virtual void StopScanning()
        {
        }

        /// <summary>
        /// For each property, an existing non-read-only entry gets the new value copied onto the
        /// stored object, a read-only entry is left unchanged without notice, and an unknown name
        /// stores the passed object itself. If the array names "A" twice and "A" is not read-only,
        /// the first adds it and the second overwrites its value.
        /// </summary>
        public virtual void UpdateMediumProperties(params MediumProperty[] properties)
        {
            System.ArgumentNullException.ThrowIfNull(properties);
            
            // An empty array is rejected, as is null in the line before.
            if (!properties.Any())
            {
                throw new System.ArgumentException("Properties must not be empty.", nameof(properties));
            }

            foreach (var mediumProperty in properties)
            {
                if (this.mediumProperties.TryGetValue(mediumProperty.Name, out var currentProperty))
                {
                    if (!currentProperty.IsReadOnly)
                    {
                        currentProperty.Value = mediumProperty.Value;
                    }
                }
                else
                {
                    // The result is dropped: if a concurrent call added the same name first, this
                    // property's value is not applied.
                    _ = this.mediumProperties.TryAdd(mediumProperty.Name, mediumProperty);
                }
            }
        }
        
        /// <summary>
        /// Synchronous variant for derived classes; it throws when the port is unknown and does not
        /// check the connection.
        /// </summary>
        protected TResult ExecuteOperation<TResult>(string port, Func<IMediumPortController, TResult> action)
        {
            if (this.portControllers.TryGetValue(port, out var portController))
            {
                return action(portController);
            }

            throw new MediumException("Not connected");
        }

        /// <summary>
        /// The new() constraint lets this method build the response itself, so every path returns a
        /// response of the caller's type instead of throwing.
        /// </summary>
        private async Task<TMediumResponse> ExecuteOperationAsync<TMediumResponse>(string port, Func<IMediumPortController, TMediumResponse, Task> action) where TMediumResponse : MediumResponse, new()
        {
            // Short-circuits, so IsConnectedAsync is only awaited when a controller exists; both a
            // missing and a disconnected port give MessagingFailure with "Not connected".
            if (!this.portControllers.TryGetValue(port, out var portController) || !(await portController.IsConnectedAsync().ConfigureAwait(false)))
            {
                await this.SetControllerStateAsync(port, ControllerState.CommunicationError).ConfigureAwait(false);

                return new TMediumResponse()
                {
                    Status = MediumResponseStatus.MessagingFailure,
                    StatusDescription = "Not connected",
                };
            }
            try
            {
                // The response starts as a success and the action only adds data to it; if the
                // action throws, this object is discarded and a new failure response is returned.
                var response = new TMediumResponse()
                {
                    Status = MediumResponseStatus.Success,
                    StatusDescription = "Operation success",
                };

                await action(portController, response).ConfigureAwait(false);

                return response;
            }
            catch (MediumException mex) when (mex.CommunicationErrorId == ErrorId.MessagingFailure)
            {
                // A MediumException with error id MessagingFailure becomes a MessagingFailure
                // status; any other exception below becomes Failure. Both keep the full exception
                // text, including the stack trace, in StatusDescription.
                await this.SetControllerStateAsync(port, ControllerState.CommunicationError).ConfigureAwait(false);

                return new TMediumResponse()
                {
                    Status = MediumResponseStatus.MessagingFailure,
                    StatusDescription = mex.ToString(),
                };
            }
            catch (Exception ex)
            {
                await this.SetControllerStateAsync(port, ControllerState.CommunicationError).ConfigureAwait(false);

                return new TMediumResponse()
                {
                    Status = MediumResponseStatus.Failure,
                    StatusDescription = ex.ToString(),
                };
            }
        }
        
        public abstract Task InitializeAsync(MediumConnection mediumConnection, IEnumerable<MediumProperty> properties, CancellationToken cancellationToken = default);

        public abstract Task<bool> GetIsOpenAsync();
        
        public abstract bool SupportsHighSpeed { get; }

        public abstract Task StartScanningAsync(IPortEnumerationCallback callback, InstrumentScanMode scanMode = InstrumentScanMode.ScanAll, CancellationToken token = default, string[] knownBlePorts = null);

        public abstract void CheckMediumVersion();

        /// <summary>
        /// ConnectAsync calls this only for ports that have no stored controller; returning null
        /// means the connect fails.
        /// </summary>
        protected abstract Task<IMediumPortController> CreatePortControllerAsync(string port);

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls do nothing; controllers are disposed but stay
            // in the dictionary.
            if (!this.disposed)
            {
                if (disposing)
                {
                   foreach (var portController in this.portControllers.Values)
                    {
                        portController.Dispose();
                    }
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Gives derived classes read access to the private port controller dictionary.
        /// </summary>
        protected bool TryGetPortController(string port, out IMediumPortController portController)
        {
            bool retVal = this.portControllers.TryGetValue(port, out portController);

            return retVal;
        }

        public virtual void BindSideToPort(string connectionId, string port, InstrumentSide side)
        {
        }

        public virtual void SetApplicationId(int appId)
        {
        }

        /// <summary>
        /// Base version does nothing; ExecuteOperationAsync calls it with CommunicationError on
        /// each failed operation, so overriding it is how a derived class learns of those failures.
        /// </summary>
        public virtual Task SetControllerStateAsync(string port, ControllerState controllerState)
        {
            return Task.CompletedTask;
        }

        public virtual Task<bool> IsInstrumentBondedAsync(string port)
        {
            return Task.FromResult(false);
        }

        public virtual Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync()
        {
            return Task.FromResult(Array.Empty<MediumBondedDeviceInfo>());
        }

        public virtual BleReconnectionStrategy GetSupportedBleReconnectionStrategy()
        {
            // Default strategy when a derived controller does not override it.
            return BleReconnectionStrategy.Implicit;
        }

        public virtual void StartBleReconnection(string[] ports, BleReconnectionStrategy bleReconnectionStrategy)
        {
            
        }

        public virtual void StopBleReconnection(string[] ports)
        {
        }

        #region IDisposable

        /// <summary>
        /// Standard dispose pattern: managed cleanup runs through Dispose(true), and finalization
        /// is suppressed afterwards.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
