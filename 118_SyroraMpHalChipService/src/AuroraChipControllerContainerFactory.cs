/*
 * Builds one AuroraChipControllerContainer for each medium session and communication queue, and
 * hands every container the same controller factory so they all create controllers the same way.
 */
using System;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.ChipService.Queue;

namespace Syrora.MpHal.ChipService
{
    internal class AuroraChipControllerContainerFactory : IAuroraChipControllerContainerFactory
    {
        private readonly IAuroraChipControllerFactory auroraChipControllerFactory;

        public AuroraChipControllerContainerFactory(IAuroraChipControllerFactory auroraChipControllerFactory)
        {
            this.auroraChipControllerFactory = auroraChipControllerFactory ?? throw new ArgumentNullException(nameof(auroraChipControllerFactory));
        }

        /// <summary>
        /// Each call returns a new, empty container; nothing is cached here.
        /// </summary>
        public IAuroraChipControllerContainer Create(IMediumSession mediumSession, ICommunicationQueue communicationQueue)
        {
            return new AuroraChipControllerContainer(mediumSession, communicationQueue, this.auroraChipControllerFactory);
        }
    }
}
