/*
 * Sends a cancel-test request to the speechmap and maps the bool reply to Success or
 * OperationFailed. The wait lasts at most 10000 ms instead of the base 30000.
 */
using Gallavia.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class CancelAction : SpeechmapActionBase
    {
        public CancelAction(ISpeechmap speechmap)
            : base(speechmap)
        {
            TimeoutWait = 10000;

            // MeasurementAction also listens to onCancelTest, so this reply also ends a running
            // measurement on the same speechmap.
            this.speechmap.onCancelTest += onCancelTest;
            this.speechmap.cancelTest();
        }

        private void onCancelTest(object sender, bool e)
        {
            executionResult = e ? new ExecutionResult { Value = ExecutionResultValue.Success } : new ExecutionResult { Value = ExecutionResultValue.OperationFailed };

            autoResetEvent.Set();
        }

        protected override void UnsubscribeEventHandlers()
        {
            speechmap.onCancelTest -= onCancelTest;

            base.UnsubscribeEventHandlers();
        }
    }
}
