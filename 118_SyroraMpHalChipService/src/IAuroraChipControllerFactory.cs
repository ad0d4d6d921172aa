/*
 * Builds one chip controller for a port from a medium session and a communication queue.
 */
using Syrora.MpHal.ChipService.Queue;

namespace Syrora.MpHal.ChipService;

internal interface IAuroraChipControllerFactory
{
    IAuroraChipController Create(IMediumSession mediumSession, ICommunicationQueue communicationQueue, string port);
}
