/*
 * Parses a HIID interface XML document, and optionally a register-mapping document, into lookup
 * tables of DIET entries, HIID entries, properties and groups, then answers queries against them.
 * Loading runs in a fixed order: mappings first so each property can attach its mapping, then DIET
 * entries so each property can take its Fixed and Resident flags by KeyRef, then entries with
 * their properties, then groups, which are filled from the flat property list. The query methods
 * read fields that only Load sets.
 */
namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions;

using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using static Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions.HiidPropertyDefinition;

internal class HiidDefinitionDefinitionCollection : IHiidDefinitionCollection
{
    /// <summary>
    /// Every property of every entry, in document order; groups are built from this flat list and
    /// GetPropertyDefinitions hands it out directly.
    /// </summary>
    private Collection<HiidPropertyDefinition> properties;
    /// <summary>
    /// Entries keyed by their Name attribute; a repeated entry name makes Add throw during loading.
    /// </summary>
    private Dictionary<string, HiidEntryDefinition> hiidEntries;
    /// <summary>
    /// Holds only groups that ended up with at least one property.
    /// </summary>
    private Dictionary<string, HiidGroupDefinition> hiidGroups;
    private List<DietEntryDefinition> dietEntries;
    /// <summary>
    /// Keyed by LinkValue; stays null when the one-argument Load is used, and then properties get
    /// no MappingDefinition.
    /// </summary>
    private Dictionary<string, HiidMappingDefinition> hiidMappingDefinitions;

    public void Load(HiidInterfaceInfo hiidInterfaceInfo, XElement hiidMappings, int platformTargetUid)
    {
        // Mappings must exist before the entries are built, because BuildHiidPropertyDefinition
        // looks up each property's mapping while it is created.
        this.BuildHiidMappings(hiidMappings, platformTargetUid);
        this.Load(hiidInterfaceInfo);
    }

    public void Load(HiidInterfaceInfo hiidInterfaceInfo)
    {
        // The DIET table must come first because each property resolves its KeyRef against it, and
        // groups must come last because they copy from the property list.
        this.BuildDietEntryTable(hiidInterfaceInfo.Document);
        this.BuildHiidEntries(hiidInterfaceInfo.Document);
        this.BuildHiidGroups(hiidInterfaceInfo.Document);
    }

    public HiidPropertyDefinition GetProperty(string path)
    {
        // Takes the text between the first and second dot as the entry name, e.g.
        // "HIID.Board.Serial" gives "Board"; an unknown entry throws KeyNotFoundException, while a
        // known entry with no matching property returns null.
        var entry = this.ReadBetweenCharacter(path.AsSpan(), '.');
        return this.hiidEntries[entry.ToString()].Properties.FirstOrDefault(p => p.Name == path);
    }

    /// <summary>
    /// Returns the text between the first and second occurrence of c; with fewer than two
    /// occurrences, end stays 0 and the result is empty. Example: "A.B.C" gives start 2, the second
    /// dot at index 3 sets end to 1, so the result is "B"; "HIID.Board" gives an empty span.
    /// </summary>
    private ReadOnlySpan<char> ReadBetweenCharacter(ReadOnlySpan<char> text, char c)
    {
        var isStartFound = false;
        var start = 0;
        var end = 0;
        for (var i = 0; i < text.Length; i++)
        {
            if (text[i] == c)
            {
                if (!isStartFound)
                {
                    start = i + 1;
                    isStartFound = true;
                }
                else
                {
                    // end holds a length counted from start, not an index, as Slice expects.
                    end = i - start;
                    break;
                }
            }
        }
        return text.Slice(start, end);
    }

    /// <summary>
    /// Searches every register name of each property's mapping and returns the first match or null;
    /// it relies on each property having a MappingDefinition, which only the three-argument Load
    /// assigns.
    /// </summary>
    public HiidPropertyDefinition GetPropertyByChipPath(string path) => this.properties.FirstOrDefault(a => a.MappingDefinition.RegisterNames.Any(register => register == path));

    /// <summary>
    /// Only DIET entries whose Name was listed as an XBLEEntry link, in document order.
    /// </summary>
    public string[] GetXbleKeys() => this.dietEntries.Where(dietEntry => dietEntry.IsXbleEntry).Select(dietEntry => dietEntry.Key).ToArray();

    public string[] GetHiidKeys() => this.dietEntries.Select(dietEntry => dietEntry.Key).ToArray();

    public IEnumerable<HiidPropertyDefinition> GetPropertyDefinitionsByGroup(string group)
    {
        // An unknown group, or one dropped for having no properties, yields an empty list instead
        // of throwing.
        return this.hiidGroups.TryGetValue(group, out HiidGroupDefinition? definition) ? this.hiidGroups[group].Properties : new List<HiidPropertyDefinition>();
    }

    public IEnumerable<HiidPropertyDefinition> GetPropertyDefinitions() => this.properties;

    private void BuildHiidMappings(XElement hiidMappings, int platformTargetUid)
    {
#pragma warning disable CA1507, S1135 // Use nameof to express symbol names
        // Parsed once and copied into the CrossBarInfo of every function mapping.
        Version hiidVersion = Version.Parse(hiidMappings.Attribute("Version").Value);
        // Flattens the variables and functions of every ContentMappingFrame into one dictionary
        // keyed by LinkValue; a LinkValue repeated anywhere in the document makes ToDictionary
        // throw. A function takes its LinkValue from its first Input and its register map from its
        // Outputs (Register to Name), and its ReaderName and WriterName may be absent.
        this.hiidMappingDefinitions = hiidMappings
            .Descendants("ContentMappingFrame")
            .SelectMany(frameElement => frameElement.Elements("Variables").Elements("Variable")
            .Select(variableElement =>
            {
                // Enumeration values are parsed as invariant-culture doubles and then truncated
                // toward zero, so "3.7" becomes 3 and "-1.5" becomes -1; a repeated ID throws.
                if (variableElement.Element("Enumerations") != null)
                {
                    return new EnumerationHiidMappingDefinition
                    {
                        RegisterName = variableElement.Attribute("Register").Value,
                        LinkValue = variableElement.Attribute("LinkValue").Value,
                        Enumerations = variableElement.Elements("Enumerations").Elements("Enumeration").ToDictionary(enumerationElement => enumerationElement.Attribute("ID").Value, enumerationElement => (int)Convert.ToDouble(enumerationElement.Attribute("Value").Value, CultureInfo.InvariantCulture)),
                    };
                }
                else
                {
                    return new HiidMappingDefinition
                    {
                        RegisterName = variableElement.Attribute("Register").Value,
                        LinkValue = variableElement.Attribute("LinkValue").Value,
                    };
                }
            }
            ).Concat(frameElement.Elements("Functions").Elements("Function").Select(functionElement => new FunctionHiidMappingDefinition
            {
                RegisterMappings = functionElement.Element("Outputs").Elements("Output").ToDictionary(o => o.Attribute("Register").Value, o => o.Attribute("Name").Value),
                LinkValue = functionElement.Element("Inputs").Element("Input").Attribute("LinkValue").Value,
                CrossBarInfo = new CrossBarInfo
                {
                    HiidVersion = hiidVersion,
                    PlatformTargetUid = platformTargetUid,
                    ReaderName = functionElement.Attribute("ReaderName")?.Value,
                    WriterName = functionElement.Attribute("WriterName")?.Value,
                    DotNetFunctionName = functionElement.Attribute("Name").Value,
                },
            })))
            .ToDictionary(mappingDefinition => mappingDefinition.LinkValue, mappingDefinition => mappingDefinition);
    }

#pragma warning restore CA1507 // Use nameof to express symbol names

    private void BuildDietEntryTable(XElement hiidInterface)
    {
        this.dietEntries = new List<DietEntryDefinition>();
#pragma warning disable CA1507 // Use nameof to express symbol names
        // A DIET entry counts as XBLE when its Name appears among these Link values.
        var xbleEntries = hiidInterface.Descendants("XBLEEntry").Select(x => x.Attribute("Link").Value).ToArray();
        foreach (var dietEntry in hiidInterface.Descendants("DIETEntry"))
        {
            var dietEntryDefinition = new DietEntryDefinition();
            // Name is optional and an unnamed entry is never XBLE; Key, Fixed and Resident are
            // required, and bool.Parse throws for anything other than true or false.
            var entryName = dietEntry.Attribute("Name")?.Value;

            dietEntryDefinition.IsXbleEntry = false;
            if (entryName != null)
            {
                dietEntryDefinition.IsXbleEntry = xbleEntries.Contains(entryName);
            }

            dietEntryDefinition.Name = entryName;
            dietEntryDefinition.Key = dietEntry.Attribute("Key").Value;
            dietEntryDefinition.Fixed = bool.Parse(dietEntry.Attribute("Fixed").Value);
            dietEntryDefinition.Resident = bool.Parse(dietEntry.Attribute("Resident").Value);

            this.dietEntries.Add(dietEntryDefinition);
        }
#pragma warning restore CA1507 // Use nameof to express symbol names
    }

    private void BuildHiidGroups(XElement hiidInterface)
    {
        this.hiidGroups = new Dictionary<string, HiidGroupDefinition>();
#pragma warning disable CA1507 // Use nameof to express symbol names
        foreach (var hiidGroup in hiidInterface.Descendants("HIIDGroup"))
        {
            var entry = new HiidGroupDefinition();
            entry.Name = hiidGroup.Attribute("Name").Value;
            entry.Properties = new Collection<HiidPropertyDefinition>();
            // A property's Group is inherited from its entry, so a group collects every property
            // of the entries that named it.
            foreach (var property in this.properties.Where(hiidProperty => hiidProperty.Group != null).Where(hiidProperty => hiidProperty.Group == entry.Name))
            {
                entry.Properties.Add(property);
            }

            // Groups no property refers to are skipped; two HIIDGroup elements with the same name
            // that both have properties make Add throw.
            if (entry.Properties.Any())
            {
                this.hiidGroups.Add(entry.Name, entry);
            }
        }
#pragma warning restore CA1507 // Use nameof to express symbol names
    }

    private void BuildHiidEntries(XElement hiidInterface)
    {
        this.properties = new Collection<HiidPropertyDefinition>();
        this.hiidEntries = new Dictionary<string, HiidEntryDefinition>();
#pragma warning disable CA1507 // Use nameof to express symbol names
        // Descendants also picks up Property elements nested deeper inside an entry.
        foreach (var hiidEntry in hiidInterface.Descendants("HIIDEntry"))
        {
            var entry = new HiidEntryDefinition();
            entry.Name = hiidEntry.Attribute("Name").Value;
            entry.Group = hiidEntry.Attribute("Group")?.Value;
            entry.Properties = new Collection<HiidPropertyDefinition>();
            foreach (var property in hiidEntry.Descendants("Property"))
            {
                var hiidPropertyDefinition = BuildHiidPropertyDefinition(property, entry);
                entry.Properties.Add(hiidPropertyDefinition);
                this.properties.Add(hiidPropertyDefinition);
            }

            this.hiidEntries.Add(entry.Name, entry);
        }
#pragma warning restore CA1507 // Use nameof to express symbol names
    }

    private HiidPropertyDefinition BuildHiidPropertyDefinition(XElement property, HiidEntryDefinition hiidEntryDefinition)
    {
#pragma warning disable CA1507 // Use nameof to express symbol names
        string propertyName = property.Attribute("Name").Value;
        string propertyType = property.Attribute("Type")?.Value;
#pragma warning restore CA1507 // Use nameof to express symbol names
        // The Type attribute selects the concrete subclass; a missing or unknown type throws
        // ArgumentException naming the type and the property.
        HiidPropertyDefinition hiidPropertyDefinition = propertyType switch
        {
            "Int" => new HiidIntPropertyDefinition(),
            "VectorInt" => new HiidVectorIntPropertyDefinition(),
            "MatrixInt" => new HiidMatrixIntPropertyDefinition(),
            "UInt" => new HiidUIntPropertyDefinition(),
            "Version" => new HiidVersionPropertyDefinition(),
            "String" => new HiidStringPropertyDefinition(),
            "DateTime" => new HiidDateTimePropertyDefinition(),
            _ => throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "property type = {0} is not legal for property name = {1}", propertyType, propertyName)),
        };

        hiidPropertyDefinition.Parent = hiidEntryDefinition;
        hiidPropertyDefinition.Group = hiidEntryDefinition.Group;
#pragma warning disable CA1507
        hiidPropertyDefinition.Link = property.Attribute("Link")?.Value;
        hiidPropertyDefinition.Block = property.Attribute("Block")?.Value;
        hiidPropertyDefinition.KeyRef = property.Attribute("KeyRef").Value;
        // "[2,3]" is trimmed to "2,3" and split, giving {2, 3}; when the attribute is absent,
        // Dimensions becomes an empty array.
        var dimension = property.Attribute("Dimensions")?.Value.Trim(new[] { '[', ']' }).Split(',');
#pragma warning restore CA1507
        hiidPropertyDefinition.Dimensions = dimension != null ? dimension.Select(y => Convert.ToInt32(y, CultureInfo.InvariantCulture)).ToArray() : Array.Empty<int>();
        // Builds names such as "HIID.Board.Serial"; GetProperty depends on this shape to find the
        // entry.
        hiidPropertyDefinition.Name = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", "HIID", hiidPropertyDefinition.Parent.Name, propertyName);

        if (this.hiidMappingDefinitions != null)
        {
            // The lookup uses the property's own Name attribute, not its Link, and throws
            // KeyNotFoundException when no mapping has that LinkValue.
            hiidPropertyDefinition.MappingDefinition = this.hiidMappingDefinitions[propertyName];
        }

        // Single throws unless exactly one DIET entry has this Key, so every KeyRef must match
        // exactly one entry.
        DietEntryDefinition propertyFixedAndResident = this.dietEntries.Single(entry => entry.Key == hiidPropertyDefinition.KeyRef);
        hiidPropertyDefinition.IsFixed = propertyFixedAndResident.Fixed;
        hiidPropertyDefinition.IsResident = propertyFixedAndResident.Resident;
        return hiidPropertyDefinition;
    }
}
