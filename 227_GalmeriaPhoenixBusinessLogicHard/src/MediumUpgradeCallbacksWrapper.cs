/*
 * Relays upgrade errors and upgrade status changes from a HAL medium detection manager to Phoenix
 * callbacks. SubscribeToEvents records the session and attaches both handlers. Each handler
 * forwards only events of that session, regardless of port. UnsubscribeFromEvents detaches both
 * handlers.
 */
using System;
using Syrora.MpHal.MediumDetectionManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal class MediumUpgradeCallbacksWrapper
    {
        /// <summary>
        /// Internal and not readonly, so other code in the assembly can read or replace the
        /// callback target.
        /// </summary>
        internal IMediumUpgradeCallbacks mediumUpgradeCallbacks;
        private String sessionId;

        public MediumUpgradeCallbacksWrapper(IMediumUpgradeCallbacks mediumUpgradeCallbacks)
        {
            this.mediumUpgradeCallbacks = mediumUpgradeCallbacks;
        }


        public void SubscribeToEvents(global::Syrora.MpHal.MediumDetectionManager.IMediumDetectionManager mediumDetectionManager, String sessionId)
        {
            this.sessionId = sessionId;
            mediumDetectionManager.UpgradeError += this.OnUpgradeError;
            mediumDetectionManager.UpgradeStatusChanged += this.OnUpgradeStatusChanged;
        }
        
        public void UnsubscribeFromEvents(global::Syrora.MpHal.MediumDetectionManager.IMediumDetectionManager mediumDetectionManager)
        {
            mediumDetectionManager.UpgradeError -= this.OnUpgradeError;
            mediumDetectionManager.UpgradeStatusChanged -= this.OnUpgradeStatusChanged;
        }

        private void OnUpgradeError(object sender, UpgradeErrorEventArgs e)
        {
            if (this.sessionId == e.SessionId)
            {
                // Error id and message pass through unconverted.
                this.mediumUpgradeCallbacks.UpgradeError(e.SessionId, e.ErrorId, e.InfoMessage);
            }
        }

        private void OnUpgradeStatusChanged(object sender, UpgradeStatusChangedEventArgs e)
        {
            if (this.sessionId == e.SessionId)
            {
                // The status is converted and unwrapped with .Value, while progress is forwarded
                // as received.
                this.mediumUpgradeCallbacks.UpgradeStatusChanged(e.SessionId, e.Status.ToPhoenixType().Value, e.Progress);
            }
        }
    }
}
