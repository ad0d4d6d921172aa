/*
 * Event data for a queue's new-items notification: the queue that raised it and the port whose
 * items became ready, both set once.
 */
using System;
using Syrora.MpHal.ChipService.Queue;

namespace Syrora.MpHal.ChipService
{
    internal class NewItemsReadyEventArgs : EventArgs
    {
        public ICommunicationQueue CommunicationQueue { get; private set; }
        public string Port { get; private set; }

        public NewItemsReadyEventArgs(ICommunicationQueue communicationQueue, string port)
        {
            CommunicationQueue = communicationQueue;
            Port = port;
        }
    }
}
