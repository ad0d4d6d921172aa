/*
 * Sends an IMaxTMSPL value to the fitting system with SetConfiguration and maps the bool reply:
 * true gives Success and false gives OperationFailed. The wait is bounded by the base class's
 * 30000 ms TimeoutWait.
 */
using Gallavia.FittingSystem;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class SetMaxSPLAction : FittingSystemActionBase
    {
        public SetMaxSPLAction(IFittingSystem fittingSystem, IMaxTMSPL maxTMSPL)
            : base(fittingSystem)
        {
            this.fittingSystem.onSetConfiguration += OnSetConfiguration;
            this.fittingSystem.SetConfiguration(maxTMSPL);
        }

        private void OnSetConfiguration(object sender, bool e)
        {
            if (e)
            {
                this.executionResult = new ExecutionResult { Value = ExecutionResultValue.Success };
            }
            else
            {
                this.executionResult = new ExecutionResult { Value = ExecutionResultValue.OperationFailed };
            }

            this.autoResetEvent.Set();
        }

        protected override void OnDisposeManaged()
        {
            // Detached before the base disposes the wait handle, so a late reply is not handled.
            fittingSystem.onSetConfiguration -= OnSetConfiguration;

            base.OnDisposeManaged();
        }
    }
}
