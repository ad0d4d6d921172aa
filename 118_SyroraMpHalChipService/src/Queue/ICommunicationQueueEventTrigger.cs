/*
 * Declares raising per-port new-items and queue-state events, the latter carrying busy and
 * background-state details.
 */
namespace Syrora.MpHal.ChipService.Queue
{
    internal interface ICommunicationQueueEventTrigger
    {
        void RaiseQueueNewItemsReady(string port);
        void RaiseQueueStateChanged(bool isBusy, BackgroundOperationState backgroundOperationState, string port, bool didBackgroundStateUpdate, bool didQueueStateUpdate);
    }
}
