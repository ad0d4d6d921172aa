/*
 * Holds one HIID entry: its name, its optional group, and the properties parsed under it.
 */
namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions;

using System.Collections.ObjectModel;

internal class HiidEntryDefinition
{
    public string Name { get; set; }

    public Collection<HiidPropertyDefinition> Properties { get; set; }
    public string Group { get; set; }
}
