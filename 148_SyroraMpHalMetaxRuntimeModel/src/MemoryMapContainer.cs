/*
 * Holds the runtime values for one loaded memory map and exposes them as `Variable` wrappers that
 * pair each definition from the `MemoryMapDefinitionContainer` with the shared
 * `VariableValueStorageCollection`. Lookups by path, by id or by control items each resolve a
 * definition first, then wrap it over that same storage. Values move between containers through
 * `CopyTo`/`CopyFrom`, come in from XML through `ImportSettings`, and go out as XML or as JSON.
 * The JSON export builds an `ExportNode` tree, trims it to a path with `FilterNodes`, and hands it
 * to a converter. Containers only exchange values when their storage fingerprints match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Text.Json;
using Syrora.MpHal.MetaxRuntimeModel.Json;

namespace Syrora.MpHal.MetaxRuntimeModel;

internal class MemoryMapContainer : IInternalMemoryMapContainer, IMemoryMapContainer, ILogicalMemoryView, IEnumerable<IVariable>, IEnumerable
{
    /// <summary>
    /// Node of the JSON export tree: it holds either a literal `Value` with its `ValueType`
    /// (metadata entries) or a `Variable`, plus named children. During the tree build, `NodeToSort`
    /// carries the node just created by `MapExportNode` over to `ChildNodeProcessed`, which places
    /// it.
    /// </summary>
    internal class ExportNode
    {
        public object? Value { get; set; }

        public string Name { get; set; }

        public Type? ValueType { get; set; }

        /// <summary>
        /// Keys are unique, so adding a second child under an existing key throws.
        /// </summary>
        public Dictionary<string, ExportNode> SubNodes { get; } = new Dictionary<string, ExportNode>();


        public IVariable? Variable { get; set; }

        /// <summary>
        /// Scratch slot that is overwritten for every accepted variable. It is read only in the
        /// callback that runs right after `MapExportNode` returns true.
        /// </summary>
        public KeyValuePair<string, ExportNode> NodeToSort { get; set; }

        public string? FilterPath { get; set; }

        public bool FilterEmptyNodes { get; set; }

        public ExportNode(string name)
        {
            Name = name;
        }
    }

    private readonly MemoryMapDefinitionContainer definitionContainer;

    private readonly VariableValueStorageCollection storageCollection;

    MemoryMapDefinitionContainer IInternalMemoryMapContainer.DefinitionContainer => definitionContainer;

    VariableValueStorageCollection IInternalMemoryMapContainer.StorageCollection => storageCollection;

    internal MemoryMapContainer(MemoryMapDefinitionContainer memoryDefinitionContainer, uint fingerprint)
    {
        definitionContainer = memoryDefinitionContainer;
        // Storage starts out with no values and is tagged with the fingerprint that `CopyTo`
        // compares between containers.
        storageCollection = new VariableValueStorageCollection(fingerprint);
    }

    public IVariable SelectVariable(string path)
    {
        IVariableDefinition variableDefinition = definitionContainer.SelectVariableDefinition(path);
        // A new wrapper is built on each call. All wrappers read and write the same
        // `storageCollection`, so values set through one are seen through the others.
        return new Variable(variableDefinition, storageCollection);
    }

    private IVariable SelectVariable(int variableId)
    {
        IVariableDefinition variableDefinition = definitionContainer.SelectVariableDefinition(variableId);
        return new Variable(variableDefinition, storageCollection);
    }

    /// <summary>
    /// Resolves through the region view with control items instead of the full node tree, so the
    /// same path can reach a different instance.
    /// </summary>
    IInternalVariable IInternalMemoryMapContainer.SelectVariable(string path, IEnumerable<IGenericValueElement> controlItems)
    {
        IVariableDefinition variableDefinition = definitionContainer.SelectVariableDefinition(path, controlItems);
        return new Variable(variableDefinition, storageCollection);
    }

    public bool TrySelectVariable(string path, out IVariable? variable)
    {
        variable = null;
        if (definitionContainer.TrySelectVariableDefinition(path, out var variableDefinition))
        {
            variable = new Variable(variableDefinition, storageCollection);
        }
        // Null here means either that no node exists at the path or that the node found is not a
        // variable definition.
        return variable != null;
    }

    bool IInternalMemoryMapContainer.TrySelectVariable(string path, IEnumerable<IGenericValueElement> controlItems, out IInternalVariable? variable)
    {
        if (definitionContainer.TrySelectVariableDefinition(path, controlItems, out var variableDefinition))
        {
            variable = new Variable(variableDefinition, storageCollection);
            return true;
        }
        variable = null;
        return false;
    }

    public IScopeSelector Scope => new ScopeSelector(this);

    public IRamMemoryView RamView(int slot, string? bootScope = null)
    {
        return new RamMemoryView(this, slot, bootScope);
    }

    public ILogicalRam Ram(int slot)
    {
        return new LogicalRam(this, slot);
    }

    public void CopyTo(IMemoryMapContainer destination, bool copyAll = false)
    {
        // Fast path when both sides expose their internal storage: values are merged id by id,
        // with no lookup by path.
        if (destination is IInternalMemoryMapContainer destinationMemoryContainer)
        {
            if (storageCollection.Fingerprint != destinationMemoryContainer.StorageCollection.Fingerprint)
            {
                throw new InvalidOperationException("Variables are not compatible, fingerprints from the loaded memory maps does not match. Cannot CopyTo.");
            }
            // The cast picks the enumeration of storage entries as `ValuesInfo`, which carries
            // both the flat values and the dimensions.
            foreach (KeyValuePair<int, ValuesInfo> idValueInfoPair in (IEnumerable<KeyValuePair<int, ValuesInfo>>)storageCollection)
            {
                double?[]? destinationValues;
                if (destinationMemoryContainer.StorageCollection.TryGetStorageValues(idValueInfoPair.Key, out destinationValues))
                {
                    // Merges into the destination's existing array. Unless `copyAll` is set, null
                    // source slots leave the destination's value in place; for example, source [1,
                    // null] over destination [5, 6] gives [1, 6].
                    for (var i = 0; i < idValueInfoPair.Value.Values.Length; i++)
                    {
                        if (copyAll || idValueInfoPair.Value.Values[i].HasValue)
                        {
                            destinationValues![i] = idValueInfoPair.Value.Values[i];
                        }
                    }
                }
                else
                {
                    // The destination has no entry for this id yet, so it takes the source's value
                    // array as it is.
                    destinationValues = idValueInfoPair.Value.Values;
                }
                destinationMemoryContainer.StorageCollection.SetStorageValues(idValueInfoPair.Key, destinationValues, idValueInfoPair.Value.Dimensions);
            }
            return;
        }

        // Fallback for other container types: each stored id is mapped back to its definition path
        // and looked up in the destination, which throws if that path is missing.
        var idVariableDict = definitionContainer.ToDictionary(v => v.Id);
        var testFingerprint = true;
        foreach (var idValuePair in storageCollection)
        {
            var destinationVariablePath = idVariableDict[idValuePair.Key].Path;
            var destinationVariable = (Variable?)destination.SelectVariable(destinationVariablePath);
            // The fingerprint is compared only on the first variable, because every variable of
            // one container shares one storage collection.
            if (testFingerprint)
            {
                IInternalVariable destinationVariableInternal = destinationVariable;
                if (destinationVariableInternal != null && destinationVariableInternal.StorageCollection.Fingerprint != storageCollection.Fingerprint)
                {
                    throw new InvalidOperationException("Variables are not compatible, fingerprints from the loaded memory maps does not match. Cannot CopyTo.");
                }
                testFingerprint = false;
            }

            // A single-element variable is set or cleared through flat index 0 instead of walking
            // its dimensions.
            if (destinationVariable!.Count == 1)
            { // no need to recurse
                var value = idValuePair.Value[0];
                if (value != null)
                {
                    destinationVariable.SetPrimValue(value.Value, Array.Empty<int>());
                }
                else if (copyAll)
                {
                    destinationVariable.Clear(0);
                }
            }
            else
            {
                CopyValues(destinationVariable, idValuePair, copyAll, 0, new int[destinationVariable.Dimensions.Length], 0);
            }
        }
    }

    /// <summary>
    /// Walks the index space depth first and returns the next flat position, so the flat order is
    /// row-major. With dimensions [2,3], indexes (0,0)…(0,2) read flat 0–2 and (1,0)…(1,2) read
    /// flat 3–5. `indexes` is reused and overwritten on every step.
    /// </summary>
    private static int CopyValues(IVariable variable, KeyValuePair<int, double?[]> idValuesPair, bool copyAll, int currentRank, int[] indexes, int flatIndexCount)
    {
        for (int i = 0; i < variable.Dimensions[currentRank]; i++)
        {
            indexes[currentRank] = i;
            if (currentRank + 1 < variable.Dimensions.Length)
            {
                flatIndexCount = CopyValues(variable, idValuesPair, copyAll, currentRank + 1, indexes, flatIndexCount);
                continue;
            }
            var primValue = idValuesPair.Value[flatIndexCount];
            if (copyAll || primValue.HasValue)
            {
                if (primValue.HasValue)
                {
                    variable.SetPrimValue(primValue.Value, indexes);
                }
                else
                {
                    // Clearing uses the flat position, while setting uses the index tuple.
                    variable!.Clear(flatIndexCount);
                }
            }
            flatIndexCount++;
        }

        return flatIndexCount;
    }


    /// <summary>
    /// Delegates to the source's `CopyTo`, so the fingerprint checks and the null-skipping rules
    /// there apply unchanged.
    /// </summary>
    public void CopyFrom(IMemoryMapContainer source, bool copyAll = false)
    {
        source.CopyTo(this, copyAll);
    }

    public void ImportSettings(XDocument document, bool strictMode = false, string? importPath = null)
    {
        // Expects `root/variables/variable` elements. A document without them imports nothing and
        // does not fail.
        var variablesElement = document.Root?.Element("variables")?.Elements("variable");
        var variables = variablesElement ?? Enumerable.Empty<XElement>();

        foreach (var variable in variables)
        {
            var path = variable.Attribute("link")?.Value;

            // Each element must carry a non-blank `link` attribute with the variable path;
            // otherwise the whole import stops at that element.
            if (string.IsNullOrEmpty(path) || string.IsNullOrWhiteSpace(path))
            {
                throw new InvalidOperationException($"Cannot import variable without a link {variable}");
            }

            var variableDefinition = definitionContainer.SelectVariableDefinition(path.AsSpan());
            // Unknown paths are skipped silently, unless `strictMode` is set, in which case they
            // abort the import.
            if (variableDefinition is null)
            {
                if (strictMode)
                {
                    throw new InvalidOperationException("Import failed; variable does not exist in the memory map container : " + path);
                }
                continue;
            }

            var v = new Variable(variableDefinition, storageCollection);
            var primValueText = variable.Attribute("primValue")?.Value;
            // The fallback runs in both modes. Only the non-strict mode clears the variable first,
            // so slots that the fallback cannot parse end up empty instead of keeping older
            // values.
            if (!TrySetVariableValue(v, primValueText))
            {
                if (!strictMode)
                {
                    v.Clear();
                }
                SetVariableValueWithAllowedEmptyValues(v, primValueText!);
            }
        }
    }


    /// <summary>
    /// Returns true only when every element was set. Core-dump variables are written with the
    /// boot-data flag off, and all others with it on.
    /// </summary>
    private static bool TrySetVariableValue(IInternalVariable variable, string? primValueText)
    {
        var isBootData = !(variable.VariableTypes.HasFlag(VariableTypes.CoreDumpData));

        // For a scalar whose text does not parse, `Dimensions[0]` below throws on the empty array,
        // and the catch turns that into false.
        if (variable.Dimensions.Length == 0 && double.TryParse(primValueText, NumberStyles.Any, CultureInfo.InvariantCulture, out var scalarValue))
        {
            variable.SetPrimValue(scalarValue, isBootData);
            return true;
        }

        try
        {
            var verticalDimension = variable.Dimensions[0];
            // Only one or two dimensions are handled, and a one-dimensional variable is treated as
            // N rows of one column. Text with fewer values than elements makes indexing throw, so
            // the method returns false.
            var horizontalDimension = variable.Dimensions.Length > 1 ? variable.Dimensions[1] : 1;
            var primValues = PrimValue.Parse(primValueText.AsSpan());
            var currentValueIndex = 0;
            for (var y = 0; y < verticalDimension; ++y)
            {
                for (var x = 0; x < horizontalDimension; ++x)
                {
                    if (horizontalDimension == 1)
                        variable.SetPrimValue(primValues[currentValueIndex], isBootData, y);
                    else if (horizontalDimension > 1)
                        variable.SetPrimValue(primValues[currentValueIndex], isBootData, y, x);
                    ++currentValueIndex;
                }
            }

            // Values already written stay set even when the method returns false.
            return currentValueIndex == verticalDimension * horizontalDimension;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Lenient parse: the bracket structure must match the variable's dimensions, but any entry
    /// that does not parse as a number (for example the empty entry in "[1,,3]") is skipped and
    /// leaves that element as it is.
    /// </summary>
    private static void SetVariableValueWithAllowedEmptyValues(IInternalVariable variable, string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return;
        }

        var dimensions = GetDimensions(value);
        // A shape mismatch throws in both strict and non-strict mode.
        if (!dimensions.SequenceEqual(variable.Dimensions))
        {
            var name = !string.IsNullOrEmpty(variable.Path) ? variable.Path : string.Empty;
            throw new InvalidOperationException("Dimensions of settings value doesn't match dimensions of variable. Name=" + name);
        }

        // Once the brackets are stripped, the values form one flat comma list in row-major order,
        // matching the flat count that `SetVariableValue` keeps.
        var values = value!.Replace("[", string.Empty)
                                   .Replace("]", string.Empty)
                                   .Split(',');

        if (variable.Count == 1 && double.TryParse(values[0], NumberStyles.Any, CultureInfo.InvariantCulture, out var scalarValue))
        {
            var isBootData = !(variable.VariableTypes.HasFlag(VariableTypes.CoreDumpData));
            // `new int[1]` addresses element 0.
            variable.SetPrimValue(scalarValue, isBootData, new int[1]);
            return;
        }
        SetVariableValue(variable, values, 0, new int[variable.Dimensions.Length], 0);
    }

    /// <summary>
    /// Same depth-first walk as `CopyValues`: it returns the next flat position and reads `values`
    /// in row-major order.
    /// </summary>
    private static int SetVariableValue(IInternalVariable variable, string[] values, int currentRank, int[] indexes, int flatIndexCount)
    {
        for (var i = 0; i < variable.Dimensions[currentRank]; i++)
        {
            indexes[currentRank] = i;
            if (currentRank + 1 < variable.Dimensions.Length)
            {
                flatIndexCount = SetVariableValue(variable, values, currentRank + 1, indexes, flatIndexCount);
                continue;
            }
            if (double.TryParse(values[flatIndexCount], NumberStyles.Any, CultureInfo.InvariantCulture, out var primValue))
            {
                var isBootData = !(variable.VariableTypes.HasFlag(VariableTypes.CoreDumpData));
                variable.SetPrimValue(primValue, isBootData, indexes);
            }
            flatIndexCount++;
        }
        return flatIndexCount;
    }

    /// <summary>
    /// Counts the leading '[' characters to get the rank, then peels one level at a time.
    /// "[[1,2],[3,4]]" has rank 2: splitting on "]," gives 2 parts, and the first part "[[1,2"
    /// split on "," gives 2, so the result is [2,2]. "[1,2,3]" gives [3], and text with no '['
    /// gives an empty list.
    /// </summary>
    private static IEnumerable<int> GetDimensions(string? attributePrimValue)
    {
        // Line breaks and spaces are removed so that formatted multi-line values split the same
        // way as compact ones.
        attributePrimValue = attributePrimValue!.Replace("\r", "").Replace("\n", "").Replace(" ", "");
        var dimensionCounter = 0;
        for (var index = 0; index < attributePrimValue.Length; index++)
        {
            if ('[' != attributePrimValue[index])
                break;
            dimensionCounter++;
        }
        var dimensions = new List<int>();
        while (dimensionCounter > 0)
        {
            var res = attributePrimValue.Split(new string(']', dimensionCounter - 1) + ",");
            dimensions.Add(res.Length);
            dimensionCounter--;
            attributePrimValue = res[0];
        }
        return dimensions;
    }

    public XDocument ExportSettings(bool trimEmptyNodes = false, string? path = null, ExportValueFormat valueFormat = ExportValueFormat.Simple)
    {
        var typedVariable = new List<IVariable>();

        foreach (var variableDefinition in definitionContainer)
        {
            // The path filter is a case-insensitive prefix match on the variable path. With
            // `trimEmptyNodes`, only variables holding at least one value are exported.
            if (string.IsNullOrWhiteSpace(path) || variableDefinition.Path.StartsWith(path, StringComparison.OrdinalIgnoreCase))
            {
                var v = new Variable(variableDefinition, storageCollection);
                if (trimEmptyNodes && v.HasAnyValue())
                {
                    typedVariable.Add(v);
                }
                else if (!trimEmptyNodes)
                {
                    typedVariable.Add(v);
                }
            }
        }

        var rootElement = XElement.Parse("<metax:setupModule xmlns:metax='http://www.syrora.com/Metax' name='MetaxRuntimeModel Export'></metax:setupModule>");
        var variables = new XElement("variables");
        rootElement.Add(variables);
        var xmlDocument = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), rootElement);

        foreach (var xmlTypedVariable in typedVariable)
        {
            // Each variable serialises itself, and the prefix string is passed through to `ToXml`.
            variables.Add(xmlTypedVariable.ToXml("#subsystem.", valueFormat));
        }

        return xmlDocument;
    }

    public string ExportJsonSettings(ExportValueFormat valueFormat, bool indented,
        bool trimEmptyNodes, string path, string rootNodeName)
    {
        // The filter path and the empty-node flag are applied twice: once in `MapExportNode` while
        // the tree is built, then again by `FilterNodes` on the finished tree.
        var tree = BuildNodeExportTree(valueFormat, path, trimEmptyNodes);
        tree.FilterPath = path;
        tree.FilterEmptyNodes = trimEmptyNodes;
        FilterNodes(tree);

        var converter = new MetaxRuntimeModelJsonConverter(tree, valueFormat, rootNodeName);
        var options = new JsonSerializerOptions();
        options.Converters.Add(converter);

        // The container itself is passed as the object to serialise, and the converter writes it
        // from the prepared tree and root name.
        return System.Text.Json.JsonSerializer.Serialize(this, options);
    }

    /// <summary>
    /// Expects the tree from `BuildNodeExportTree`, whose "MetaData" and "Settings" keys are read
    /// by indexer. A second call on the same tree throws when it adds "SubSystem" again, because
    /// the key already exists.
    /// </summary>
    public void FilterNodes(ExportNode exportNode)
    {
        if (!string.IsNullOrEmpty(exportNode.FilterPath))
        {
            var filterPath = exportNode.FilterPath.TrimEnd('.');

            var subSystemTagNode = new ExportNode("SubSystem");
            subSystemTagNode.Value = filterPath;
            subSystemTagNode.ValueType = typeof(string);
            // The trailing dot is removed before the filter path is recorded as metadata.
            exportNode.SubNodes["MetaData"].SubNodes.Add("SubSystem", subSystemTagNode);

            // go below filters node confirning to the path
            var nodes = filterPath.Split('.');

            // remove parent nodes if present
            var rootNode = exportNode.SubNodes["Settings"];
            var parentNode = rootNode;
            for (var i = 0; i < nodes.Length; i++)
            {
                var nodePath = nodes[i];
                // An exact segment match descends one level. Clearing the level that was left is
                // harmless, because "Settings" is rebuilt at the end anyway.
                if (parentNode.SubNodes.TryGetValue(nodePath, out var node))
                {
                    parentNode.SubNodes.Clear();
                    parentNode = node;
                }
                else
                {
                    // A segment with no exact match is used as a case-insensitive prefix over the
                    // current children. For filter "A.B" where A has children "Bx" and "By", the
                    // result keeps Bx and By, and SubSystem becomes "A". Any later segments are
                    // then matched within that set.
                    subSystemTagNode.Value = string.Join(".", nodes.Take(nodes.Length - 1));
                    var tempNode = new ExportNode("dummy");
                    var filteredSubNodes = parentNode.SubNodes.Where(s => s.Key.StartsWith(nodePath, StringComparison.OrdinalIgnoreCase));
                    foreach (var sn in filteredSubNodes)
                    {
                        tempNode.SubNodes.Add(sn.Key, sn.Value);
                    }
                    parentNode = tempNode;
                }
            }

            // copy only confirming nodes to path
            rootNode.SubNodes.Clear();
            // "Settings" ends up holding only the children of the deepest node reached, so the
            // path levels themselves are left out of the output.
            foreach (var keyValuePair in parentNode.SubNodes)
            {
                rootNode.SubNodes.Add(keyValuePair.Key, keyValuePair.Value);
            }
        }
    }

    private ExportNode BuildNodeExportTree(ExportValueFormat valueFormat, string filterPath, bool filterEmptyNodes)
    {
        // The tree starts with two branches: "MetaData" holds literal version and format entries,
        // and "Settings" receives the variable hierarchy.
        var root = new ExportNode("Root")
        {
            FilterPath = filterPath,
            FilterEmptyNodes = filterEmptyNodes
        };
        var metaData = new ExportNode("MetaData");
        metaData.SubNodes.Add("MemoryMapVersion", new ExportNode("MemoryMapVersion") { Value = definitionContainer.Version?.ToString(), ValueType = typeof(string) });
        metaData.SubNodes.Add("ValueFormat", new ExportNode("ValueFormat") { Value = valueFormat.ToString(), ValueType = typeof(string) });
        root.SubNodes.Add("MetaData", metaData);

        var settings = new ExportNode("Settings")
        {
            FilterPath = root.FilterPath,
            FilterEmptyNodes = root.FilterEmptyNodes
        };
        root.SubNodes.Add("Settings", settings);

        // The "Settings" node is the traversal state: it carries the filters that `MapExportNode`
        // reads and is the root that `ChildNodeProcessed` builds under.
        definitionContainer.TraverseNodes<ExportNode, bool>(MapExportNode, ChildNodeProcessed, settings);

        return root;
    }

    private bool MapExportNode(Node node, ExportNode root)
    {
        // Only variable definitions with no child nodes become export entries. Unlike
        // `ExportSettings`, the path filter here is case-sensitive.
        if (node is VariableDefinition vdef && !vdef.Any())
        {
            if (!string.IsNullOrEmpty(root.FilterPath) && !vdef.Path.StartsWith(root.FilterPath, StringComparison.InvariantCulture))
                return false;

            var variable = SelectVariable(vdef.Id);
            if (root.FilterEmptyNodes && !variable.HasAnyValue())
            {
                return false;
            }
            var exportNode = new ExportNode(vdef.Name) { Variable = variable };
            // The new node is only staged here. `ChildNodeProcessed`, called next for the same
            // node, inserts it.
            root.NodeToSort = new KeyValuePair<string, ExportNode>(vdef.Name, exportNode);

            return true;
        }
        return false;
    }

    private static void ChildNodeProcessed(Node parentNode, Node childNode, ExportNode root, bool childAdded)
    {
        if (!childAdded)
            return;

        // A node directly under the traversal root is not placed, so only variables at least two
        // levels deep appear in the tree.
        if (parentNode.Parent != null)
        {
            var parent = root;
            // Missing intermediate nodes are created along the dotted path. For "A.B.C", nodes A
            // and B are created or reused, and the staged node is added under B with its
            // definition name as the key. A duplicate key throws.
            var nodeKeys = childNode.Path.Split('.');
            var lastIndex = nodeKeys.Length - 1;
            for (var i = 0; i < nodeKeys.Length; i++)
            {
                if (i == lastIndex)
                {
                    parent.SubNodes.Add(root.NodeToSort.Key, root.NodeToSort.Value);

                    break;
                }

                if (!parent.SubNodes.TryGetValue(nodeKeys[i], out var child))
                {
                    child = new ExportNode(nodeKeys[i]);
                    parent.SubNodes.Add(nodeKeys[i], child);
                }

                parent = child;
            }
        }
    }

    public IEnumerable<IVariable> SelectRegionInstanceVariables(IGenericValueElement item)
    {
        // If the item matches no region instance, an empty sequence is returned instead of an
        // error.
        if (definitionContainer.Regions.TrySelectRegionsInstance(item, out var definitions))
        {
            return ((IInternalMemoryMapContainer)this).SelectVariables(definitions.OfType<IVariableDefinition>());
        }
        return Enumerable.Empty<IVariable>();
    }

    public IEnumerable<Region> SelectRegions(ScopeTypes scope)
    {
        return definitionContainer.Regions.GetRegions().Select(r => r.Region).Where(r => r.Scope == scope).ToArray();
    }

    public IEnumerable<IVariable> GetRegionVariables()
    {
        var regions = definitionContainer.Regions.GetRegions();
        return ((IInternalMemoryMapContainer)this).SelectVariables(regions.SelectMany(r => r.Region.OfType<IVariableDefinition>()));
    }

    public IEnumerable<IVariable> GetMiscellaneousVariables()
    {
        var miscellaneous = definitionContainer.Miscellaneous.GetMiscellaneous();
        return ((IInternalMemoryMapContainer)this).SelectVariables(miscellaneous.Where(m => m.Miscellaneous != null).SelectMany(m => m.Miscellaneous!.OfType<IVariableDefinition>()));
    }

    public IEnumerable<IVariable> SelectControlVectorInstanceVariables(IGenericValueElement item)
    {
        var definition = definitionContainer.Control.SelectControlVectorInstanceDefinition(item);
        // Collects the vector's elements, its auxiliary elements and its pointer definition when
        // there is one, then takes all variable definitions found under those nodes.
        var nodes = definition.Elements.Cast<Node>().Concat(definition.AuxiliaryElements);
        if (definition.PointerDefinition != null)
        {
            nodes = nodes.Concat(new[] { definition.PointerDefinition });
        }
        return ((IInternalMemoryMapContainer)this).SelectVariables(nodes.SelectMany(c => c.OfType<IVariableDefinition>()));
    }

    IEnumerable<IVariable> IInternalMemoryMapContainer.GetItems(IEnumerable<IGenericValueElement> controlItems)
    {
        // Items whose value is -1 are skipped. The result is materialised, so later changes to
        // `controlItems` do not affect it.
        return controlItems.Where(c => c.Value != -1).SelectMany(SelectRegionInstanceVariables).ToArray();
    }

    IEnumerable<IVariable> IInternalMemoryMapContainer.GetItems(ScopeTypes scope)
    {
        IInternalMemoryMapContainer container = this;
        return SelectRegions(scope).SelectMany(r => container.SelectVariables(r.OfType<IVariableDefinition>())).ToArray();
    }

    public IEnumerator<IVariable> GetEnumerator()
    {
        // Takes a list snapshot of wrappers, one per primitive or bitfield definition, so the
        // enumeration does not depend on the definition set staying the same.
        return (from variableDefinition in (IEnumerable<IVariableDefinition>)definitionContainer
                select (IVariable)new Variable(variableDefinition, storageCollection)).ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    IEnumerable<IVariable> IInternalMemoryMapContainer.SelectVariables(IEnumerable<IVariableDefinition> variableDefinitions)
    {
        // Only definitions of kind "primitive" or "bitfield" (any case) become variables. Other
        // kinds are dropped without notice.
        return variableDefinitions.Where(n => "primitive".Equals(n.Kind, StringComparison.OrdinalIgnoreCase) || "bitfield".Equals(n.Kind, StringComparison.OrdinalIgnoreCase)).Select(vd => new Variable(vd, storageCollection)).ToArray();
    }
}
