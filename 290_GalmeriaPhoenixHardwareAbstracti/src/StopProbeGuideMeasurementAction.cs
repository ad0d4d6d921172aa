/*
 * Cancels the ProbeGUIDE measurement and reports Success for any onMeasuring reply. IsMeasuring
 * holds the reply's flag, which the result value does not reflect.
 */
using Gallavia.ProbeGUIDE;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class StopProbeGuideMeasurementAction : ProbeGuideActionBase
    {
        public bool IsMeasuring { get; private set; }

        public StopProbeGuideMeasurementAction(IProbeGUIDE probeGuide)
            : base(probeGuide)
        {
            // Uses the same onMeasuring event as StartProbeGuideMeasurementAction, so if both are
            // alive on one ProbeGUIDE, a reply reaches both.
            ProbeGuide.onMeasuring += OnMeasuring;
            ProbeGuide.cancelMeasurement();
        }

        private void OnMeasuring(object sender, bool e)
        {
            IsMeasuring = e;
            this.ExecutionResult = new ExecutionResult { Value = ExecutionResultValue.Success };
            AutoResetEvent.Set();
        }

        protected override void OnDisposeManaged()
        {
            ProbeGuide.onMeasuring -= OnMeasuring;
            base.OnDisposeManaged();
        }
    }
}
