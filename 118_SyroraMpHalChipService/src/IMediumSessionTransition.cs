/*
 * Assigns and releases a medium; both calls share a concurrent dictionary of locked mediums, and
 * assignment takes a cancellation token.
 */
using System.Collections.Concurrent;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService;

internal interface IMediumSessionTransition
{
    Task AssignMediumAsync(string mediumConnectionString, ConcurrentDictionary<MediumKey, string> lockedMediums,
        CancellationToken cancellationToken);

    Task ReleaseMediumAsync(ConcurrentDictionary<MediumKey, string> lockedMediums);
}
