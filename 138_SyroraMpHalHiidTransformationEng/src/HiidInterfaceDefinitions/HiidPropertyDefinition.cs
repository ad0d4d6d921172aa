/*
 * Base of the typed HIID property definitions: it holds the metadata parsed from the interface
 * document and sends chip conversion to its MappingDefinition. Subclasses supply JSON parsing and
 * the register-value converter.
 */
namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions;

using System.Collections.Generic;
using System.Text.Json;

internal abstract class HiidPropertyDefinition
{
    internal const string HiidConfigurationRootName = "HIIDConfiguration";

    public HiidEntryDefinition Parent { get; set; }

    public string Name { get; set; }

    public string Group { get; set; }

    public string Link { get; set; }

    public bool IsFixed { get; set; }

    public bool IsResident { get; set; }

    public int[] Dimensions { get; set; }

    public string Block { get; set; }

    public string KeyRef { get; set; }

    public HiidMappingDefinition MappingDefinition { get; set; }

    public abstract object FromJson(JsonProperty token);

    /// <summary>
    /// Requires MappingDefinition, which is set only when mappings were loaded.
    /// </summary>
    public virtual IReadOnlyDictionary<string, object> ToChip(object propertyValue, ICrossBarProvider crossBarProvider)
        => this.MappingDefinition.ToChip(propertyValue, crossBarProvider);

    /// <summary>
    /// The mapping decides which registers to read, and this type's ConvertToChipRegisterValue,
    /// passed as the converter, decides the value's .NET type.
    /// </summary>
    public virtual object FromChip(IReadOnlyDictionary<string, object> chipParameters, ICrossBarProvider crossBarProvider)
        => this.MappingDefinition.FromChip(chipParameters, this.ConvertToChipRegisterValue, crossBarProvider);

    protected abstract object ConvertToChipRegisterValue(object chipValue);
}
