/*
 * Sorts every descendant of a root module into typed definition lists, visiting each node once in
 * the breadth-first order of Node's enumerator. Control vectors, regions and miscellaneous nodes
 * are wrapped in definition objects, while cycle configuration and cycle control nodes are kept as
 * they are. The first matching pattern wins, so a node lands in at most one list. A variable
 * definition that matches no earlier case adds its parent module to a set, so a module is listed
 * once however many variables it holds. The lists are filled only in the constructor, so they
 * reflect the tree as it was at construction.
 */
using System.Collections.ObjectModel;

namespace Syrora.MpHal.MetaxRuntimeModel;

internal class DefinitionNodeSplitter : IDefinitionNodeSplitter
{
    private readonly IReadOnlyCollection<ControlDefinition> controlDefinitions;
    private readonly IReadOnlyCollection<RegionDefinition> regionDefinitions;
    private readonly IReadOnlyCollection<MiscellaneousDefinition> miscellaneousDefinitions;
    private readonly IReadOnlyCollection<IProgramCycleConfigDefinition> cycleConfigurations;
    private readonly IReadOnlyCollection<IProgramCycleControlDefinition> cycleControls;

    private readonly ReadOnlyCollection<Module> other;
        
    public DefinitionNodeSplitter(Module rootNode)
    {
        var controlDefinitions = new List<ControlDefinition>();
        var regionDefinitions = new List<RegionDefinition>();
        var miscellaneousDefinitions = new List<MiscellaneousDefinition>();
        var cycleConfigurations = new List<IProgramCycleConfigDefinition>();
        var cycleControls = new List<IProgramCycleControlDefinition>();
        var others = new HashSet<Module>();
        foreach (var node in rootNode)
        {
            if (node is ControlVectorDefinition controlDefinition)
            {
                controlDefinitions.Add(new ControlDefinition(controlDefinition));
            }
            else if (node is Region regionDefinition)
            {
                regionDefinitions.Add(new RegionDefinition(regionDefinition));
            }
            else if (node is Miscellaneous miscellaneous)
            {
                miscellaneousDefinitions.Add(new MiscellaneousDefinition(miscellaneous));
            }
            else if (node is MiscellaneousInstance { MiscellaneousReference: null } miscellaneousInstance)
            {
                miscellaneousDefinitions.Add(new MiscellaneousDefinition(miscellaneousInstance));
            }
            else if (node is IProgramCycleConfigDefinition cycleConfiguration)
            {
                cycleConfigurations.Add(cycleConfiguration);
            }
            else if (node is IProgramCycleControlDefinition cycleControl)
            {
                cycleControls.Add(cycleControl);
            }
            else if (node is IVariableDefinition && node.Parent is Module parentModule)
            {
                others.Add(parentModule);
            }
        }

        this.controlDefinitions = controlDefinitions;
        this.regionDefinitions = regionDefinitions;
        this.miscellaneousDefinitions = miscellaneousDefinitions;
        this.cycleConfigurations = cycleConfigurations;
        this.cycleControls = cycleControls;
        // The HashSet removes duplicate modules. The resulting list follows set enumeration order,
        // not tree order.
        this.other = new ReadOnlyCollection<Module>(others.ToList());
    }

    public IReadOnlyCollection<ControlDefinition> ControlDefinitions => controlDefinitions;
    public IReadOnlyCollection<RegionDefinition> RegionDefinitions => regionDefinitions;
    public IReadOnlyCollection<MiscellaneousDefinition> MiscellaneousDefinitions => miscellaneousDefinitions;
    public IReadOnlyCollection<IProgramCycleConfigDefinition> CycleConfigurations => cycleConfigurations;
    public IReadOnlyCollection<IProgramCycleControlDefinition> CycleControls => cycleControls;
    public IReadOnlyCollection<Module> Other => other;
}
