/*
 * Builds a chip controller container from a medium session and a communication queue.
 */
using Syrora.MpHal.ChipService.Queue;

namespace Syrora.MpHal.ChipService;

internal interface IAuroraChipControllerContainerFactory
{
    IAuroraChipControllerContainer Create(IMediumSession mediumSession, ICommunicationQueue communicationQueue);
}
