/*
 * Sends a Prescription for a given mode to the speechmap and reports Success when the reply is
 * true and OperationFailed when it is false. Nothing else is stored, so the result value is the
 * only outcome.
 */
using Gallavia.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class SetClientDataAction : SpeechmapActionBase
    {
        public SetClientDataAction(ISpeechmap speechmap, IMode mode, Prescription prescription)
            : base(speechmap)
        {
            // Attached before setClientData, so a reply raised during the call still reaches the
            // handler.
            this.speechmap.onSetClientData += OnSetClientData;
            this.speechmap.setClientData(mode, prescription);
        }

        private void OnSetClientData(object sender, bool e)
        {
            if (e)
            {
                executionResult = new ExecutionResult { Value = ExecutionResultValue.Success };
            }
            else
            {
                executionResult = new ExecutionResult { Value = ExecutionResultValue.OperationFailed };
            }

            autoResetEvent.Set();
        }

        protected override void UnsubscribeEventHandlers()
        {
            speechmap.onSetClientData -= OnSetClientData;
            base.UnsubscribeEventHandlers();
        }
    }
}
