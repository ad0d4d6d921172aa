using System.Windows.Input;
using Syrora.OneApp.Module.Contracts.Troubleshooting;

namespace Syrora.OneApp.Module.Troubleshooting.Core.Models;

/// <summary>
/// One solution as a list entry: the solution (its title is chosen by it) and the command opening it.
/// </summary>
public sealed class TroubleshootingSolutionDecorator
{
    public TroubleshootingSolutionDecorator(TroubleshootingSolution solution, ICommand command)
    {
        Solution = solution;
        Command = command;
    }

    public TroubleshootingSolution Solution { get; }

    public ICommand Command { get; }
}
