/*
 * Groups program-cycle configuration and control definitions, either gathered from a node tree or
 * supplied directly.
 */
namespace Syrora.MpHal.MetaxRuntimeModel;

using System.Collections.Generic;
using System.Linq;

internal class ProgramControlDefinitionTable
{
    public IEnumerable<IProgramCycleConfigDefinition> CycleConfigurations { get; set; }

    public IEnumerable<IProgramCycleControlDefinition> CycleControls { get; set; }

    public ProgramControlDefinitionTable(Node rootNode)
    {
        // OfType filters what the node enumerates, and ToArray snapshots the matches, so later
        // changes to the tree are not seen.
        this.CycleConfigurations = rootNode.OfType<IProgramCycleConfigDefinition>().ToArray();
        this.CycleControls = rootNode.OfType<IProgramCycleControlDefinition>().ToArray();
    }

    public ProgramControlDefinitionTable(IEnumerable<IProgramCycleConfigDefinition> cycleConfigurations, IEnumerable<IProgramCycleControlDefinition> cycleControls)
    {
        // These sequences are stored as given and not materialised, unlike in the node-based
        // constructor.
        this.CycleConfigurations = cycleConfigurations;
        this.CycleControls = cycleControls;
    }
}
