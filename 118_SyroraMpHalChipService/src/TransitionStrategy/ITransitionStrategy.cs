/*
 * A strategy with a single asynchronous step, TransitionAsync.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService.TransitionStrategy
{
    internal interface ITransitionStrategy
    {
        Task TransitionAsync();
    }
}
