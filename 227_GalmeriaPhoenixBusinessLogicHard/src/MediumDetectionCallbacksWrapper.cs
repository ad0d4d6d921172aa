/*
 * Relays detect errors, detect status changes and detected media from a HAL medium detection
 * manager to Phoenix callbacks. SubscribeToEvents stores the session id and attaches three
 * handlers. These forward only events from that session and ignore the port. UnsubscribeFromEvents
 * detaches the same three handlers.
 */
using System;
using Syrora.MpHal.MediumDetectionManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal class MediumDetectionCallbacksWrapper
    {
        private IMediumDetectionCallbacks mediumDetectionCallbacks;
        private String sessionId;

        public MediumDetectionCallbacksWrapper(IMediumDetectionCallbacks mediumDetectionCallbacks)
        {
            this.mediumDetectionCallbacks = mediumDetectionCallbacks;
        }

        public void SubscribeToEvents(global::Syrora.MpHal.MediumDetectionManager.IMediumDetectionManager mediumDetectionManager, String sessionId)
        {
            // Stored per wrapper and overwritten by each subscribe, so one wrapper filters for
            // only one session at a time.
            this.sessionId = sessionId;

            mediumDetectionManager.DetectError += this.OnDetectError;
            mediumDetectionManager.DetectStatusChanged += this.OnDetectStatusChanged;
            mediumDetectionManager.MediumDetected += this.OnMediumDetected;
        }

        public void UnsubscribeFromEvents(global::Syrora.MpHal.MediumDetectionManager.IMediumDetectionManager mediumDetectionManager)
        {
            mediumDetectionManager.DetectError -= this.OnDetectError;
            mediumDetectionManager.DetectStatusChanged -= this.OnDetectStatusChanged;
            mediumDetectionManager.MediumDetected -= this.OnMediumDetected;
        }

        private void OnDetectError(object sender, MediumDetectErrorEventArgs e)
        {
            if (this.sessionId == e.SessionId)
            {
                // Error id and message pass through unconverted.
                this.mediumDetectionCallbacks.DetectError(e.SessionId, e.ErrorId, e.Message);
            }
        }

        private void OnDetectStatusChanged(object sender, MediumDetectStatusChangedEventArgs e)
        {
            if (this.sessionId == e.SessionId)
            {
                // The converted status is unwrapped with .Value, so every status received must
                // have a Phoenix counterpart.
                this.mediumDetectionCallbacks.DetectStatusChanged(e.SessionId, e.Status.ToPhoenixType().Value);
            }
        }

        private void OnMediumDetected(object sender, MediumDetectedEventArgs e)
        {
            if (this.sessionId == e.SessionId)
            {
                // A null medium stays null; any other medium is converted.
                this.mediumDetectionCallbacks.MediumDetected(e.SessionId, e.ProgrammingMedium?.ToPhoenixType());
            }
        }
    }
}
