/*
 * Requests the ProbeGUIDE application configurations and reports Success for a non-null reply and
 * OperationFailed for null. The configs themselves are not kept, so only whether they arrived is
 * reported.
 */
using Gallavia.ProbeGUIDE;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class GetProbeGuideAction : ProbeGuideActionBase
    {
        public GetProbeGuideAction(IProbeGUIDE probeGuide)
            : base(probeGuide)
        {
            ProbeGuide.onConfigs += OnConfigs;
            ProbeGuide.getAppConfigurations();
        }

        private void OnConfigs(object sender, IConfigs configs)
        {
            this.ExecutionResult = new ExecutionResult { Value = configs != null ? ExecutionResultValue.Success : ExecutionResultValue.OperationFailed };
            AutoResetEvent.Set();
        }

        protected override void OnDisposeManaged()
        {
            // Detaches the configs handler so a later reply does not reach this instance.
            ProbeGuide.onConfigs -= OnConfigs;
        }
    }
}
