/*
 * Asks the ProbeGUIDE application to open for one side and maps the bool reply to Success or
 * OperationFailed for WaitForExecutionResult.
 */
using Gallavia.ProbeGUIDE;
using Gallavia.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class OpenProbeGuideAction : ProbeGuideActionBase
    {
        public OpenProbeGuideAction(IProbeGUIDE probeGuide, ISide side)
            : base(probeGuide)
        {
            // Subscribed before setAppOpen, so a reply raised within that call is still handled.
            ProbeGuide.onAppOpen += OnAppOpen;
            ProbeGuide.setAppOpen(side);
        }

        private void OnAppOpen(object sender, bool e)
        {
            this.ExecutionResult = new ExecutionResult { Value = e ? ExecutionResultValue.Success : ExecutionResultValue.OperationFailed };
            AutoResetEvent.Set();
        }

        protected override void OnDisposeManaged()
        {
            ProbeGuide.onAppOpen -= OnAppOpen;
            base.OnDisposeManaged();
        }
    }
}
