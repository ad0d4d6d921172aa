/*
 * Indexes miscellaneous definitions by node path. Each definition is keyed by its Miscellaneous
 * path or, for a standalone instance, by the path of that single instance.
 */
namespace Syrora.MpHal.MetaxRuntimeModel;

internal class MiscellaneousDefinitionTable
{
    private readonly Dictionary<string, MiscellaneousDefinition> miscellaneousDefinitions;

    internal MiscellaneousDefinitionTable(IEnumerable<MiscellaneousDefinition> miscellaneousDefinitions)
    {
        // Single throws unless a definition without a Miscellaneous holds exactly one instance,
        // which is the shape the instance constructor creates. Two definitions with the same path
        // make ToDictionary throw ArgumentException.
        this.miscellaneousDefinitions = miscellaneousDefinitions.ToDictionary(m => ((Node)m.Miscellaneous ?? m.MiscellaneousInstances.Single().Value).Path);
    }

    internal Miscellaneous SelectMiscellaneous(string path)
    {
        // An unknown path throws rather than returning null.
        if (!miscellaneousDefinitions.TryGetValue(path, out var miscellaneousDefinition))
        {
            throw new InvalidOperationException("Miscellaneous does not exists, path: " + path);
        }

        return miscellaneousDefinition.Miscellaneous!;
    }

    internal IEnumerable<MiscellaneousDefinition> GetMiscellaneous()
    {
        return miscellaneousDefinitions.Values;
    }
}

internal class MiscellaneousDefinition
{
    public MiscellaneousDefinition(Miscellaneous miscellaneous)
    {
        Miscellaneous = miscellaneous;
        // Instances are keyed by Name, so duplicate names throw ArgumentException.
        MiscellaneousInstances = miscellaneous.Instances.ToDictionary(r => r.Name!);
    }

    public MiscellaneousDefinition(MiscellaneousInstance miscellaneousInstance)
    {
        MiscellaneousInstances = new Dictionary<string, MiscellaneousInstance>
        {
            { miscellaneousInstance.Name!, miscellaneousInstance },
        };
    }

    public Miscellaneous? Miscellaneous { get; private set; }
    public IDictionary<string, MiscellaneousInstance> MiscellaneousInstances { get; private set; }
}
