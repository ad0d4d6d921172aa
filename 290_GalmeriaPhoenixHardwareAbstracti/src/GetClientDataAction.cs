/*
 * Fetches client data from the speechmap as a Prescription, stores it in ClientData and reports
 * Success for any reply.
 */
using Gallavia.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class GetClientDataAction : SpeechmapActionBase
    {
        /// <summary>
        /// Null until the reply arrives; still null if the wait ends by timeout or an exception
        /// event.
        /// </summary>
        public Prescription ClientData { get; set; }

        public GetClientDataAction(ISpeechmap speechmap)
            : base(speechmap)
        {
            this.speechmap.onGetClientData += onGetClientData;
            this.speechmap.getClientData();
        }

        private void onGetClientData(object sender, Prescription e)
        {
            ClientData = e;
            executionResult = new ExecutionResult { Value = ExecutionResultValue.Success };
            autoResetEvent.Set();
        }

        protected override void UnsubscribeEventHandlers()
        {
            speechmap.onGetClientData -= onGetClientData;
            base.UnsubscribeEventHandlers();
        }
    }
}
