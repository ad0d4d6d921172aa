/*
 * Asks the ProbeGUIDE application to close and turns its bool reply into Success or
 * OperationFailed for WaitForExecutionResult.
 */
using Gallavia.ProbeGUIDE;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class CloseProbeGuideAction : ProbeGuideActionBase
    {
        public CloseProbeGuideAction(IProbeGUIDE probeGuide)
            : base(probeGuide)
        {
            ProbeGuide.onAppClose += OnAppClose;
            ProbeGuide.setAppClose();
        }

        private void OnAppClose(object sender, bool e)
        {
            this.ExecutionResult = new ExecutionResult { Value = e ? ExecutionResultValue.Success : ExecutionResultValue.OperationFailed };
            AutoResetEvent.Set();
        }

        protected override void OnDisposeManaged()
        {
            // Detached before the base disposes the wait handle, so a late close reply no longer
            // reaches this instance.
            ProbeGuide.onAppClose -= OnAppClose;
            base.OnDisposeManaged();
        }
    }
}
