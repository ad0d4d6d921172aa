/*
 * Selects which variables to collect: Ram, Nvram, or All.
 */
namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal enum CollectVariableType
    {
        Ram,
        Nvram,
        All
    }
}
