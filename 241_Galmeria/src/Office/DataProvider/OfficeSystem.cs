/*
 * Manages one office connection at a time. Connect picks the first factory whose provider id
 * equals the connection key's provider as text, then configures and initializes a new accessor and
 * reports the result in the key's connection status. Only a ModuleConnected result keeps the
 * accessor, wraps it in a data provider and subscribes to its request events. Those events are
 * raised again from this object with the data provider as sender, and replies go back to the
 * accessor. Disconnect unsubscribes, resets the accessor and clears both fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// One office connection: Connect picks the data accessor whose provider id names the connection key's provider,
    /// initializes it and forwards its requests with the data provider as sender.
    /// </summary>
    internal sealed class OfficeSystem : IOfficeSystem
    {
        private readonly IEnumerable<IDataAccessorFactory> dataAccessorFactories;
        private IDataAccessor dataAccessor;
        private OasDataProvider dataProvider;

        public OfficeSystem(IEnumerable<IDataAccessorFactory> dataAccessorFactories)
        {
            this.dataAccessorFactories = dataAccessorFactories;
        }

        public event EventHandler Connected;
        public event EventHandler Disconnected;
        public event EventHandler DisconnectRequest;
        public event EventHandler SwitchPatientRequest;
        public event EventHandler<bool> SwitchPatientComplete;

        public IOasDataProvider DataProvider => dataProvider;

        public IOasModuleManager ModuleManager => dataAccessor?.ModuleManager;

        public IOfficeImcAccessor ImcAccessor => dataAccessor?.ImcAccessor;

        public void Connect(ConnectionKey connectionKey)
        {
            // When already connected, the key is only marked ModuleConnected. The existing
            // accessor stays, and the new key is not used to reconnect.
            if (IsConnected())
            {
                connectionKey.OasConnectionStatus = OasConnectionStatus.ModuleConnected;
                return;
            }

            // The key's Provider is compared through ToString with each factory's DataProviderId.
            // When several factories match, the first one wins.
            IDataAccessorFactory factory = dataAccessorFactories.FirstOrDefault(f => f.DataProviderId == connectionKey.Provider.ToString());
            if (factory == null)
            {
                connectionKey.OasConnectionStatus = OasConnectionStatus.DataProviderNotSupported;
                return;
            }

            IDataAccessor accessor = factory.Create();
            // Each attempt gets a fresh connection handle, even when Init later fails.
            accessor.Configure(connectionKey, ConnectionHandle.GetNewConnectionHandle());
            connectionKey.OasConnectionStatus = accessor.Init();
            // On any status other than ModuleConnected, the new accessor is not stored and the
            // current fields stay as they were.
            if (connectionKey.OasConnectionStatus != OasConnectionStatus.ModuleConnected)
            {
                return;
            }

            // The fields are set before Connected fires, so handlers already see DataProvider and
            // IsConnected updated.
            dataAccessor = accessor;
            dataProvider = new OasDataProvider(accessor);
            dataAccessor.DisconnectRequest += OnDisconnectRequest;
            dataAccessor.SwitchPatientRequest += OnSwitchPatientRequest;
            dataAccessor.SwitchPatientComplete += OnSwitchPatientComplete;
            Connected?.Invoke(dataProvider, EventArgs.Empty);
        }

        public void Disconnect()
        {
            if (dataAccessor == null)
            {
                return;
            }

            dataAccessor.DisconnectRequest -= OnDisconnectRequest;
            dataAccessor.SwitchPatientRequest -= OnSwitchPatientRequest;
            dataAccessor.SwitchPatientComplete -= OnSwitchPatientComplete;
            // The provider is kept in a local so the Disconnected event can still carry it after
            // the fields are cleared.
            IOasDataProvider provider = dataProvider;
            try
            {
                dataAccessor.Reset();
            }
            catch (Exception ex) when (!(ex is OasDataProviderException))
            {
                throw new OasDataProviderException(ex);
            }
            finally
            {
                // The fields are cleared even when Reset throws. The system then ends up
                // disconnected, but the exception skips the Disconnected event.
                dataAccessor = null;
                dataProvider = null;
            }

            Disconnected?.Invoke(provider, EventArgs.Empty);
        }

        /// <summary>
        /// Needs both a stored accessor and its initialized flag. An accessor that lost its
        /// initialization reports false while it is still held.
        /// </summary>
        public bool IsConnected() => dataAccessor != null && dataAccessor.IsInitialized;

        public void DisconnectRequestReply(bool accept) => dataAccessor?.DisconnectRequestReply(accept);

        public void SwitchPatientRequestReply(bool accept) => dataAccessor?.SwitchPatientRequestReply(accept);

        public object RetrieveOasBackdoor() => dataAccessor?.RetrieveOasBackdoor();

        /// <summary>
        /// The accessor's sender is replaced with the data provider, so handlers see the same
        /// sender as Connected uses.
        /// </summary>
        private void OnDisconnectRequest(object sender, ConnectionKeyEventArgs e) => DisconnectRequest?.Invoke(dataProvider, e);

        private void OnSwitchPatientRequest(object sender, ConnectionKeyEventArgs e) => SwitchPatientRequest?.Invoke(dataProvider, e);

        private void OnSwitchPatientComplete(object sender, bool shouldSwitch) => SwitchPatientComplete?.Invoke(dataProvider, shouldSwitch);
    }
}
