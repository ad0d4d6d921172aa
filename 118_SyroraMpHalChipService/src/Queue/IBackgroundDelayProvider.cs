/*
 * Supplies two integer delays for background persistence: a default one and one for the command
 * processor.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.Queue
{
    public interface IBackgroundDelayProvider
    {
        public int DefaultBackgroundPersistDelay { get; }
        public int BackgroundPersistCommandProcessorDelay { get; }
    }
}
