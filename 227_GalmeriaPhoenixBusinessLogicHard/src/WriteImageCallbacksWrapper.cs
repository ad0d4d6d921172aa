/*
 * Relays write-image errors, progress and status from a HAL write-image manager to Phoenix
 * callbacks for one session and port. SubscribeToEvents records the manager, session and port and
 * attaches three handlers, and only events matching both session and port are forwarded. After
 * forwarding an error or a DFU_Finished status, the wrapper detaches itself from the recorded
 * manager, so a single write ends its own subscription. UnsubscribeFromEvents can detach it
 * earlier.
 */
using System;
using Syrora.MpHal.DeviceUpdateManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal class WriteImageCallbacksWrapper
    {
        private readonly IWriteImageCallbacks phoenixWriteImageCallbacks;

        private String sessionId;

        private String port;
        
        /// <summary>
        /// Kept from SubscribeToEvents so the handlers can unsubscribe without the caller passing
        /// the manager again.
        /// </summary>
        private global::Syrora.MpHal.DeviceUpdateManager.IWriteImageManager writeImageManager;

        public WriteImageCallbacksWrapper(IWriteImageCallbacks phoenixWriteImageCallbacks)
        {
            this.phoenixWriteImageCallbacks = phoenixWriteImageCallbacks;
        }

        public void SubscribeToEvents(global::Syrora.MpHal.DeviceUpdateManager.IWriteImageManager writeImageManager, String sessionId, String port)
        {
            this.writeImageManager = writeImageManager;
            this.sessionId = sessionId;
            this.port = port;
            
            writeImageManager.WriteImageError += this.OnWriteImageError;
            writeImageManager.WriteImageProgressChanged += this.OnWriteImageProgressChanged;
            writeImageManager.WriteImageStatusChanged += this.OnWriteImageStatusChanged;            
        }
        
        public void UnsubscribeFromEvents(global::Syrora.MpHal.DeviceUpdateManager.IWriteImageManager writeImageManager)
        {
            writeImageManager.WriteImageError -= this.OnWriteImageError;
            writeImageManager.WriteImageProgressChanged -= this.OnWriteImageProgressChanged;
            writeImageManager.WriteImageStatusChanged -= this.OnWriteImageStatusChanged; 
        }

        private void OnWriteImageError(object sender, WriteImageErrorEventArgs e)
        {
            if (this.sessionId == e.SessionId && this.port == e.Port)
            {
                this.phoenixWriteImageCallbacks.WriteImageError(e.SessionId, e.Port, e.ErrorId, e.InfoMessage);
                // The callback runs before unsubscribing, so the error is still delivered; later
                // events for this write are no longer received.
                this.UnsubscribeFromEvents(this.writeImageManager);
            }
        }
        
        private void OnWriteImageProgressChanged(object sender, WriteImageProgressChangedEventArgs e)
        {
            if (this.sessionId == e.SessionId && this.port == e.Port)
            {
                this.phoenixWriteImageCallbacks.WriteImageProgressChanged(e.SessionId, e.Port, e.Progress);
            }
        }

        private void OnWriteImageStatusChanged(object sender, WriteImageStatusChangedEventArgs e)
        {
            if (this.sessionId == e.SessionId && this.port == e.Port)
            {
                this.phoenixWriteImageCallbacks.WriteImageStatusChanged(e.SessionId, e.Port, e.Status.ToPhoenixType().Value);

                // Any other status keeps the subscription, so progress and status updates keep
                // flowing until DFU_Finished arrives.
                if (e.Status is UpdateStatus.DFU_Finished)
                {
                    this.UnsubscribeFromEvents(this.writeImageManager);
                }
            }
        }
    }
}
