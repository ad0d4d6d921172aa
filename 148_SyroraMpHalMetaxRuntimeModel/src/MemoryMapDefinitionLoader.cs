/*
 * Turns a memory-map XML document into a MemoryMapDefinitionContainer. Each Load call builds a
 * fresh loader that wires pool, view and pack parsers around one shared value-id factory and one
 * deferred-action resolver. The loader parses the root element into a Main module tree and then
 * post-processes it in a fixed order: expansion, link resolution, deferred actions, instance
 * creation when any node has a key, splitting into definition tables, scope propagation from
 * control vectors to regions, and variable type resolution. The version field is set as a side
 * effect of parsing and read when the container is built.
 */
using System.Linq;
using System.Xml.Linq;
using Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;
using Syrora.MpHal.MetaxRuntimeModel.Util;

namespace Syrora.MpHal.MetaxRuntimeModel;

internal class MemoryMapDefinitionLoader
{
    /// <summary>
    /// Stays null when the root element is missing or its version attribute is absent or empty.
    /// </summary>
    private System.Version version;
    /// <summary>
    /// The same factory goes to the variables parser and later to ExpandNodes and CreateInstances,
    /// so ids from parsing, expansion and instancing all come from one source.
    /// </summary>
    private readonly IVariableValueIdFactory valueIdFactory = new VariableValueIdFactory();
    private readonly ViewDefinitionParser viewDefinitionParser;
    private readonly PackDefinitionParser packDefinitionParser;
    private readonly PoolsDefinitionParser poolsDefinitionParser;
    private readonly INodeDeferredActionResolver deferredActionResolver;

    internal static MemoryMapDefinitionContainer Load(XDocument memoryMap)
    {
        // A new loader per call keeps the version and the queued deferred actions from leaking
        // between documents.
        var loader = new MemoryMapDefinitionLoader();
        return loader.CreateMemoryMapDefinitionContainer(memoryMap);
    }

    private MemoryMapDefinitionLoader()
    {
        // Created before the parsers because the variables and pack parsers take it. The actions
        // they queue only run later, in ResolveActions.
        deferredActionResolver = new NodeDeferredActionResolver();
        poolsDefinitionParser = new PoolsDefinitionParser();

        // One variables parser is shared by the view and pack parsers.
        var variablesDefinitionParser = new VariablesDefinitionParser(valueIdFactory, deferredActionResolver);
        viewDefinitionParser = new ViewDefinitionParser(variablesDefinitionParser);
        packDefinitionParser = new PackDefinitionParser(variablesDefinitionParser, deferredActionResolver);
    }

    private MemoryMapDefinitionContainer CreateMemoryMapDefinitionContainer(XDocument memoryMap)
    {
        ArgumentNullException.ThrowIfNull(memoryMap);
        var rootNode = ParseMemoryMap(memoryMap);
        // Each step works on the tree the previous one left behind. ResolveLinks collects links
        // after expansion, so nodes added by Expand take part.
        rootNode.ExpandNodes(valueIdFactory);
        Node.ResolveLinks(rootNode);
        deferredActionResolver.ResolveActions();
        // True if any descendant, searched breadth-first, has a non-null Key. The same flag later
        // selects the key-based rather than the index-based path in ResolveVariableDefinitions.
        var hasKey = rootNode.FirstOrDefault(x => x.Key != null) != null;
        if (hasKey)
        {
            rootNode.CreateInstances(valueIdFactory);
        }

        // This is the same reference as rootNode, so the container receives one tree under two
        // parameters.
        var sopiRootNode = rootNode;
        // The split runs after instance creation, so nodes added by CreateInstances are among
        // those enumerated.
        var nodeSplitter = new DefinitionNodeSplitter(rootNode);
        var controlDefinitionTable = new ControlDefinitionTable(nodeSplitter.ControlDefinitions, nodeSplitter.CycleConfigurations, nodeSplitter.CycleControls);
        var regionDefinitionTable = new RegionDefinitionTable(nodeSplitter.RegionDefinitions);
        var miscellaneousDefinitionTable = new MiscellaneousDefinitionTable(nodeSplitter.MiscellaneousDefinitions);
        ResolveScope(controlDefinitionTable, regionDefinitionTable);
        ResolveVariableDefinitions(rootNode, nodeSplitter, hasKey);
        return new MemoryMapDefinitionContainer(rootNode, sopiRootNode, controlDefinitionTable, regionDefinitionTable, miscellaneousDefinitionTable, version);
    }

    /// <summary>
    /// For each scope, every control vector item turns its distinct prim values into region keys
    /// paired with the item's key. The first key that finds a region instance with a region
    /// reference stamps the scope onto that region, its variable definitions, every instance and
    /// their variables. For example, an item with key 3 and prim values {0,1} tries (3,0) first; if
    /// that hits, (3,1) is never tried. A region reached from several scopes keeps the last scope
    /// processed.
    /// </summary>
    private static void ResolveScope(ControlDefinitionTable controlDefinitionTable, RegionDefinitionTable regionDefinitionTable)
    {
        foreach (var scope in controlDefinitionTable.Scopes)
        {
            var controlVectorItems = controlDefinitionTable.SelectControlVectorDefinition(scope).Elements;
            foreach (var controlVectorItem in controlVectorItems)
            {
                var regionKeys = controlVectorItem.VariableDefinition.Converter.GetDestinctPrimValues()
                    .Select(p => new RegionKey { Key = controlVectorItem.Key, Value = Convert.ToInt32(p) });
                foreach (var regionKey in regionKeys)
                {
                    if (regionDefinitionTable.TrySelectRegionsInstance(regionKey, out var regionInstance))
                    {
                        var region = regionInstance.RegionReference;
                        if (region != null)
                        {
                            region.Scope = scope;
                            SetScope(region.OfType<IVariableDefinition>(), scope);
                            foreach (var instance in region.Instances)
                            {
                                instance.Scope = scope;
                                SetScope(instance.OfType<IVariableDefinition>(), scope);
                            }

                            // Leaves only the region-key loop; the remaining control vector items
                            // are still processed.
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The type and memory flags are OR-ed, so flags set during parsing survive, while Content is
    /// replaced outright. Cycle flags are then matched by parent key when isSopi is true, otherwise
    /// by cycle index values.
    /// </summary>
    private static void ResolveVariableDefinitions(Module rootNode, IDefinitionNodeSplitter definitionNodeSplitter, bool isSopi)
    {
        foreach (IVariableDefinition variableDefinition in rootNode.OfType<IVariableDefinition>())
        {
            Node definitionNode = (Node)variableDefinition;
            variableDefinition.VariableType |= definitionNode.ResolveVariableType();
            variableDefinition.MemoryTypes |= definitionNode.ResolveMemoryType();
            variableDefinition.Content = definitionNode.ResolveContentType();
        }

        if (isSopi)
        {
            // Configuration keys come from every cycle configuration, while control keys below
            // only come from controls whose Value is set.
            var programCycleConfigKeys = definitionNodeSplitter.CycleConfigurations
                .Select(c => c.ParentKey)
                .Distinct()
                .ToArray();
            var programCycleControlKeys = definitionNodeSplitter.CycleControls
                .Where(c => c.Value.HasValue)
                .Select(c => c.ParentKey)
                .Distinct()
                .ToArray();

            foreach (var controlDefinition in definitionNodeSplitter.ControlDefinitions)
            {
                UpdateSopiVariableType(controlDefinition, programCycleConfigKeys, programCycleControlKeys);
            }

            return;
        }

        // Without keys, matching uses the cycle nodes' Value; nodes with no Value are ignored.
        var programCycleConfigIndexes = definitionNodeSplitter.CycleConfigurations
            .Where(c => c.Value.HasValue)
            .Select(c => c.Value!.Value)
            .Distinct()
            .ToArray();
        var programCycleControlIndexes = definitionNodeSplitter.CycleControls
            .Where(c => c.Value.HasValue)
            .Select(c => c.Value!.Value)
            .Distinct()
            .ToArray();

        foreach (var controlDefinition in definitionNodeSplitter.ControlDefinitions)
        {
            UpdateVariableType(controlDefinition, programCycleConfigIndexes, programCycleControlIndexes);
        }
    }

    /// <summary>
    /// Because of the else-if, an element whose key appears in both arrays receives only the
    /// configuration flag.
    /// </summary>
    private static void UpdateSopiVariableType(ControlDefinition controlDefinition, int?[] programCycleConfigKeys, int?[] programCycleControlKeys)
    {
        foreach (var controlVectorElement in controlDefinition.ControlVector.Elements)
        {
            if (programCycleConfigKeys.Contains(controlVectorElement.Key))
            {
                UpdateVariableTypeWithProgramCycleConfiguration(controlDefinition, controlVectorElement);
            }
            else if (programCycleControlKeys.Contains(controlVectorElement.Key))
            {
                UpdateVariableTypeWithProgramCycleControl(controlDefinition, controlVectorElement);
            }
        }
    }

    /// <summary>
    /// Unlike the keyed path, an element can receive both flags. For example, prim values {2,5}
    /// with configuration indexes {5} and control indexes {2} set both ProgramCycleConfiguration
    /// and ProgramCycleControl. Each break stops after the first match in its set.
    /// </summary>
    private static void UpdateVariableType(ControlDefinition controlDefinition, int[] programCycleConfigIndexes, int[] programCycleControlIndexes)
    {
        foreach (var controlVectorElement in controlDefinition!.ControlVector.Elements)
        {
            var indexes = controlVectorElement.VariableDefinition.Converter.GetDestinctPrimValues().ToList();
            foreach (var configIndex in programCycleConfigIndexes)
            {
                if (indexes.Contains(configIndex))
                {
                    UpdateVariableTypeWithProgramCycleConfiguration(controlDefinition, controlVectorElement);
                    break;
                }
            }

            foreach (var controlIndex in programCycleControlIndexes)
            {
                if (indexes.Contains(controlIndex))
                {
                    UpdateVariableTypeWithProgramCycleControl(controlDefinition, controlVectorElement);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Flags the prototype element and the element built from it in every control vector instance.
    /// Single throws if an instance has no element, or more than one, with that prototype.
    /// </summary>
    private static void UpdateVariableTypeWithProgramCycleControl(ControlDefinition controlDefinition, ControlVectorItemDefinition controlVectorElement)
    {
        controlVectorElement.VariableDefinition.VariableType |= VariableTypes.ProgramCycleControl;
        foreach (var pair in controlDefinition.ControlVectorInstances)
        {
            var element = pair.Value.Elements.Single(c => c.Prototype == controlVectorElement);
            element.VariableDefinition.VariableType |= VariableTypes.ProgramCycleControl;
        }
    }

    /// <summary>
    /// Same propagation as for cycle control, with the ProgramCycleConfiguration flag.
    /// </summary>
    private static void UpdateVariableTypeWithProgramCycleConfiguration(ControlDefinition controlDefinition, ControlVectorItemDefinition controlVectorElement)
    {
        controlVectorElement.VariableDefinition.VariableType |= VariableTypes.ProgramCycleConfiguration;
        foreach (var pair in controlDefinition.ControlVectorInstances)
        {
            var element = pair.Value.Elements.Single(c => c.Prototype == controlVectorElement);
            element.VariableDefinition.VariableType |= VariableTypes.ProgramCycleConfiguration;
        }
    }

    /// <summary>
    /// Overwrites any scope already set, so a later scope replaces an earlier one.
    /// </summary>
    private static void SetScope(IEnumerable<IVariableDefinition> definitions, ScopeTypes scope)
    {
        foreach (var definition in definitions)
        {
            definition.Scope = scope;
        }
    }

    /// <summary>
    /// Returns an empty Main module when the document has no root element. The name becomes null
    /// when its attribute is missing.
    /// </summary>
    private Module ParseMemoryMap(XDocument memoryMap)
    {
        var rootNode = new Module { Kind = "Main" };
        if (memoryMap.Root != null)
        {
            rootNode.Name = (string?)memoryMap.Root.Attribute("name");
            var versionString = memoryMap.Root.Attribute("version")?.Value;
            if (!string.IsNullOrEmpty(versionString))
            {
                // Version.Parse throws FormatException for a malformed attribute, which aborts the
                // load.
                version = System.Version.Parse(versionString);
            }

            ParsePools(memoryMap.Root, rootNode);
            ParseViewModules(memoryMap.Root, rootNode);
            ParsePackModules(memoryMap.Root, rootNode);
        }

        return rootNode;
    }

    private void ParsePools(XElement? element, Node parent)
    {
        if (element == null)
        {
            return;
        }

        // Child elements are parsed and attached under the given parent node.
        poolsDefinitionParser.ParseAndAddChildElements(element, parent);
    }

    private void ParseViewModules(XElement? element, Node parent)
    {
        if (element == null)
        {
            return;
        }

        viewDefinitionParser.ParseAndAddChildElements(element, parent);
    }

    private void ParsePackModules(XElement? element, Node parent)
    {
        if (element == null)
        {
            return;
        }

        packDefinitionParser.ParseAndAddChildElements(element, parent);
    }
}
