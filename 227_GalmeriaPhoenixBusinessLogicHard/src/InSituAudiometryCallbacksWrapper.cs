/*
 * Forwards in-situ status changes from a HAL in-situ audiometry manager to Phoenix callbacks.
 * SubscribeToEvents records the session and port and attaches the handler. Only events that match
 * both are forwarded, with the status converted to its Phoenix value.
 */
using System;
using Syrora.MpHal.InSituAudiometryManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal class InSituAudiometryCallbacksWrapper
    {
        private readonly IInSituAudiometryCallbacks inSituAudiometryCallbacks;
        private String sessionId;
        private String port;

        public InSituAudiometryCallbacksWrapper(IInSituAudiometryCallbacks inSituAudiometryCallbacks)
        {
            this.inSituAudiometryCallbacks = inSituAudiometryCallbacks;
        }

        public void SubscribeToEvents(global::Syrora.MpHal.InSituAudiometryManager.IInSituAudiometryManager inSituAudiometryManager, String sessionId, String port)
        {
            // Session and port are set here rather than in the constructor, so subscribing again
            // changes the filter for every manager already attached.
            this.sessionId = sessionId;
            this.port = port;
            
            inSituAudiometryManager.InSituStatusChanged += this.OnInSituStatusChanged;
        }

        public void UnsubscribeFromEvents(global::Syrora.MpHal.InSituAudiometryManager.IInSituAudiometryManager inSituAudiometryManager)
        {
            inSituAudiometryManager.InSituStatusChanged -= this.OnInSituStatusChanged;
        }

        private void OnInSituStatusChanged(object sender, InSituStatusChangedEventArgs e)
        {
            if (this.sessionId == e.SessionId && this.port == e.Port)
            {
                // The converted status is unwrapped with .Value, so every status received must
                // have a Phoenix counterpart.
                this.inSituAudiometryCallbacks.StatusChanged(e.SessionId, e.Port, e.Status.ToPhoenixType().Value);
            }
        }
    }
}
