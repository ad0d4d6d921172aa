/*
 * Starts a ProbeGUIDE measurement on one side and reports Success for any onMeasuring reply. Only
 * IsMeasuring tells whether measuring began, so callers check that property rather than the result
 * value.
 */
using Gallavia.ProbeGUIDE;
using Gallavia.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class StartProbeGuideMeasurementAction : ProbeGuideActionBase
    {
        /// <summary>
        /// False until a reply arrives; holds the flag carried by that reply.
        /// </summary>
        public bool IsMeasuring { get; private set; }

        public StartProbeGuideMeasurementAction(IProbeGUIDE probeGuide, ISide side)
            : base(probeGuide)
        {
            ProbeGuide.onMeasuring += OnMeasuring;
            ProbeGuide.startMeasurement(side);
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
