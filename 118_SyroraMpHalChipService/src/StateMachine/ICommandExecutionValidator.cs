/*
 * Returns the chip commands that are judged invalid against a list of supported command types.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.StateMachine
{
    internal interface ICommandExecutionValidator
    {
        List<ChipCommand> FindInvalidCommands(List<Type> supportedCommands, IEnumerable<ChipCommand> chipCommands);
    }
}
