/*
 * Forwards medium availability changes from a HAL medium detection manager to Phoenix callbacks,
 * for the session recorded by SubscribeToEvents. Events from any other session are dropped.
 * UnsubscribeFromEvents detaches the handler from the given manager.
 */
using System;
using Syrora.MpHal.MediumDetectionManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal class MediumAvailabilityCallbacksWrapper
    {
        private readonly IMediumAvailabilityCallbacks mediumAvailabilityCallbacks;
        private String sessionId;

        public MediumAvailabilityCallbacksWrapper(IMediumAvailabilityCallbacks mediumAvailabilityCallbacks)
        {
            this.mediumAvailabilityCallbacks = mediumAvailabilityCallbacks;
        }

        public void AvailabilityChanged(String sessionId, ProgrammingMedium medium)
        {
        }
        
        public void SubscribeToEvents(global::Syrora.MpHal.MediumDetectionManager.IMediumDetectionManager mediumDetectionManager, String sessionId)
        {
            // The filter session is stored before the handler is attached, so the first event is
            // already compared against it.
            this.sessionId = sessionId;
            mediumDetectionManager.MediumAvailabilityChanged += this.OnMediumAvailabilityChanged;
        }
        
        public void UnsubscribeFromEvents(global::Syrora.MpHal.MediumDetectionManager.IMediumDetectionManager mediumDetectionManager)
        {
            mediumDetectionManager.MediumAvailabilityChanged -= OnMediumAvailabilityChanged;
        }

        private void OnMediumAvailabilityChanged(object sender, MediumAvailabilityChangedEventArgs e)
        {
            if (this.sessionId == e.SessionId)
            {
                // A null medium is forwarded as null; any other medium is converted to its Phoenix
                // type.
                this.mediumAvailabilityCallbacks.AvailabilityChanged(e.SessionId, e.Medium?.ToPhoenixType());
            }
        }
        
    }
}
