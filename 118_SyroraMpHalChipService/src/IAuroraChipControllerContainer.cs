/*
 * Enumerable set of chip controllers, reached by port through GetOrCreate and cleaned up through
 * CleanAsync.
 */
using Syrora.MpHal.ChipService.Queue;

namespace Syrora.MpHal.ChipService;

internal interface IAuroraChipControllerContainer : IEnumerable<IAuroraChipController>
{
    IAuroraChipController GetOrCreate(string port);

    Task CleanAsync(string port);
}
