/*
 * Asks whether the speechmap is calibrated for a mode and side: true maps to Success and false to
 * NotCalibrated. The action exposes no property, so callers read the answer from the result value
 * alone.
 */
using Gallavia.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class IsCallibratedAction : SpeechmapActionBase
    {
        public IsCallibratedAction(ISpeechmap speechmap, IMode mode, ISide side)
            : base(speechmap)
        {
            this.speechmap.onCalibrated += OnCalibrated;
            this.speechmap.isCalibrated(mode, side);
        }

        private void OnCalibrated(object sender, bool e)
        {
            executionResult = e ? new ExecutionResult { Value = ExecutionResultValue.Success }
                                : new ExecutionResult { Value = ExecutionResultValue.NotCalibrated };

            autoResetEvent.Set();
        }

        protected override void UnsubscribeEventHandlers()
        {
            speechmap.onCalibrated -= OnCalibrated;
            base.UnsubscribeEventHandlers();
        }
    }
}
