/*
 * Creates a communication queue for a given session identifier.
 */
using System.Collections.Concurrent;

namespace Syrora.MpHal.ChipService.Queue
{
    internal interface ICommunicationQueueFactory
    {
        ICommunicationQueue Create(string sessionId);
    }
}
