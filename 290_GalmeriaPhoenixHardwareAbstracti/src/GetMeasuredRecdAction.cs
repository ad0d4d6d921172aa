/*
 * Requests the measured RECD for one side, stores the returned Assessment in RecdData and reports
 * Success for any reply, including null.
 */
using Gallavia.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class GetMeasuredRecdAction : SpeechmapActionBase
    {
        /// <summary>
        /// Remains null when the wait ends by timeout or an exception event rather than a reply.
        /// </summary>
        public Assessment RecdData { get; set; }

        public GetMeasuredRecdAction(ISpeechmap speechmap, ISide side)
            : base(speechmap)
        {
            this.speechmap.onGetMeasuredRECD += GetMeasuredRecd;
            this.speechmap.getMeasuredRECD(side);
        }

        private void GetMeasuredRecd(object sender, Assessment e)
        {
            RecdData = e;
            executionResult = new ExecutionResult { Value = ExecutionResultValue.Success };
            autoResetEvent.Set();
        }

        protected override void UnsubscribeEventHandlers()
        {
            speechmap.onGetMeasuredRECD -= GetMeasuredRecd;
            base.UnsubscribeEventHandlers();
        }
    }
}
