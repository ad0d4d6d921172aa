/*
 * Requests the speechmap application configurations and keeps a non-null reply in SpeechmapConfig.
 * A null reply gives OperationFailed and leaves SpeechmapConfig null, so after Success the
 * property is set.
 */
using Gallavia.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class GetSpeechmapAction : SpeechmapActionBase
    {
        public ISpeechmapConfigs SpeechmapConfig { get; private set; }

        public GetSpeechmapAction(ISpeechmap speechmap)
            : base(speechmap)
        {
            this.speechmap.onSpeechmapConfigs += OnSpeechmapConfigs;
            // The handler is attached before the request, so a reply raised during this call is
            // still caught.
            this.speechmap.getAppConfigurations(false);
        }

        private void OnSpeechmapConfigs(object sender, ISpeechmapConfigs e)
        {
            if (e != null)
            {
                SpeechmapConfig = e;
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
            speechmap.onSpeechmapConfigs -= OnSpeechmapConfigs;
            base.UnsubscribeEventHandlers();
        }
    }
}
