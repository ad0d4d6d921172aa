/*
 * Requests the fitting system's configuration and keeps the reply in Configurations.
 */
using Gallavia.FittingSystem;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class GetAvailableMaxSPLsAction : FittingSystemActionBase
    {
        /// <summary>
        /// Filled only by the reply handler; stays null after a timeout or exception result.
        /// </summary>
        public IConfigurations Configurations { get; set; }

        public GetAvailableMaxSPLsAction(IFittingSystem fittingSystem)
            : base(fittingSystem)
        {
            this.fittingSystem.onGetConfiguration += OnGetConfiguration;
            this.fittingSystem.GetConfiguration();
        }

        private void OnGetConfiguration(object sender, IConfigurations configurations)
        {
            // Success is reported whatever arrives, including null, so a Success result does not
            // by itself mean Configurations is non-null.
            Configurations = configurations;
            executionResult = new ExecutionResult { Value = ExecutionResultValue.Success };
            autoResetEvent.Set();
        }

        protected override void OnDisposeManaged()
        {
            fittingSystem.onGetConfiguration -= OnGetConfiguration;
            base.OnDisposeManaged();
        }
    }
}
