/*
 * Holds a named group together with the properties whose entries declared it.
 */
namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions;

using System.Collections.ObjectModel;

internal class HiidGroupDefinition
{
    public string Name { get; set; }

    public Collection<HiidPropertyDefinition> Properties { get; set; }
}
