/*
 * Runs an ActionInfo through a chip controller provider, resulting asynchronously in string-keyed
 * values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService
{
    public interface IActionProvider
    {
        Task<IReadOnlyDictionary<string, object>> InvokeActionAsync(ActionInfo actionInfo, IChipControllerProvider chipControllerProvider);
    }
}
