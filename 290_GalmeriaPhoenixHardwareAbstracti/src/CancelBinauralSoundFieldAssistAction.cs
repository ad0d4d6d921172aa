/*
 * Asks the speechmap to cancel binaural sound-field assist and reads the reply as whether assist
 * is still required: false gives Success and true gives Fail.
 */
using Gallavia.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class CancelBinauralSoundFieldAssistAction : SpeechmapActionBase
    {
        public CancelBinauralSoundFieldAssistAction(ISpeechmap speechmap)
            : base(speechmap)
        {
            // The reply comes on the same onBinauralSoundFieldAssist event that MeasurementAction
            // uses. A live measurement on this speechmap therefore also sees it and stops or
            // restarts its countdown.
            this.speechmap.onBinauralSoundFieldAssist += OnCancelBinauralSoundFieldAssist;
            this.speechmap.cancelBinauralSoundFieldAssist();
        }

        private void OnCancelBinauralSoundFieldAssist(object sender, bool binauralSoundFieldAssistRequire)
        {
            executionResult = !binauralSoundFieldAssistRequire ?
                new ExecutionResult { Value = ExecutionResultValue.Success } : new ExecutionResult { Value = ExecutionResultValue.Fail };

            autoResetEvent.Set();
        }

        protected override void UnsubscribeEventHandlers()
        {
            speechmap.onBinauralSoundFieldAssist -= OnCancelBinauralSoundFieldAssist;

            base.UnsubscribeEventHandlers();
        }
    }
}
