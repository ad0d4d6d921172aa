/*
 * Carries a snapshot of one port's busy flag and background operation state, plus flags telling
 * which part changed, to StateChanged subscribers; the setters are private, so handlers cannot
 * change it.
 */
using System;

namespace Syrora.MpHal.ChipService.Queue
{
    internal class CommunicationQueueStateEventArgs(bool isBusy, BackgroundOperationState backgroundOperationState, string port, bool backgroundQueueStateChanged, bool queueStateChanged) : EventArgs
    {
        public bool IsBusy { get; private set; } = isBusy;
        public BackgroundOperationState BackgroundOperationState { get; private set; } = backgroundOperationState;
        public bool BackgroundQueueStateChanged { get; private set; } = backgroundQueueStateChanged;
        public bool QueueStateChanged { get; private set; } = queueStateChanged;
        public string Port { get; private set; } = port;
    }
}
