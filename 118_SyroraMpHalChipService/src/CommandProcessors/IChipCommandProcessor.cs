using System;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    /// <summary>
    /// A processor for one chip command type; the selector finds it by <see cref="ChipCommandType"/>.
    /// </summary>
    internal interface IChipCommandProcessor
    {
        Type ChipCommandType { get; }
    }
}
