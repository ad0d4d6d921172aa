/*
 * Creates a fitting-system connection for an address and port and confirms it in two steps. The
 * server-info reply stores the equipment and connection and then sends a configuration request.
 * Only the configuration reply signals Success. An exception event from the base class can end the
 * wait at either step.
 */
using Gallavia.Common;
using Gallavia.FittingSystem;
using System.Net;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class ConnectAction : FittingSystemActionBase
    {
        /// <summary>
        /// Authorization key handed to the factory for every connection this action creates.
        /// </summary>
        private const string GALMERIAAuthorizationApiKey = "<API_KEY>";

        public IFittingSystem System { get; private set; }
        public IEquipment Equipment { get; private set; }

        public ConnectAction(IFittingSystemFactory fittingSystemFactory, IPAddress ipAddress, int port)
            : base(fittingSystemFactory.Create(ipAddress, port, GALMERIAAuthorizationApiKey))
        {
            fittingSystem.onServerInfo += OnConnectionComplete;
            fittingSystem.getServerInfo();
        }

        /// <summary>
        /// System is set here, so it is non-null only after the server has answered the first
        /// request.
        /// </summary>
        private void OnConnectionComplete(object sender, IEquipment equipment)
        {
            Equipment = equipment;
            System = fittingSystem;
            fittingSystem.onGetConfiguration += OnGetConfiguration;
            fittingSystem.GetConfiguration();
        }

        private void OnGetConfiguration(object sender, IConfigurations e)
        {
            executionResult = new ExecutionResult { Value = ExecutionResultValue.Success };
            autoResetEvent.Set();
        }

        protected override void OnDisposeManaged()
        {
            fittingSystem.onServerInfo -= OnConnectionComplete;
            fittingSystem.onGetConfiguration -= OnGetConfiguration;
            base.OnDisposeManaged();
        }
    }
}
