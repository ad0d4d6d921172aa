/*
 * Returns, in input order, the chip commands whose exact runtime type is missing from the
 * supported list, so a subclass of a listed type counts as unsupported.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.ChipService.StateMachine;
internal class CommandExecutionValidator : ICommandExecutionValidator
{
    public List<ChipCommand> FindInvalidCommands(List<Type> supportedCommands, IEnumerable<ChipCommand> chipCommands)
    {
        var invalidCommands = chipCommands.Where(type => !supportedCommands.Contains(type.GetType()));
        return invalidCommands.ToList();
    }
}
