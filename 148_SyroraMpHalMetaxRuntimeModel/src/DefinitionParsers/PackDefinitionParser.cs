/*
 * Builds a node for each pack element, choosing its node type from the category attribute, then
 * filling in the settings common to every pack and recording an optional prototype link for later
 * resolution. Instance-like packs register deferred actions with the shared resolver, so that
 * after parsing they can be added to the definitions they reference or, for scope packs, stamp a
 * scope on their instances. Child parsing adds the pack's variables first and then its other child
 * elements.
 */
using System.Xml.Linq;


namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

internal class PackDefinitionParser : DefinitionParser
{
    private readonly IVariablesDefinitionParser variableParser;
    private readonly INodeDeferredActionResolver deferredActionResolver;

    public PackDefinitionParser(IVariablesDefinitionParser variableParser, INodeDeferredActionResolver deferredActionResolver)
    {
        this.variableParser = variableParser;
        this.deferredActionResolver = deferredActionResolver;
    }

    protected override string ElementName { get { return "pack"; } }
    protected override string EnumerableElementName { get { return "packs"; } }

    protected override Node ParseSpecific(XElement packElement, Node parent)
    {
        // A missing category falls back to Undefined, which ParsePack maps to a plain Module.
        Category category = packElement.ExtractEnumFromXmlAttribute("category", Category.Undefined);

        Node packNode;

        packNode = ParsePack(packElement, category);

        packNode.Kind = "Pack";
        packNode.Name = packElement.ExtractStringFromAttribute("name", true);
        packNode.Category = category;

        // AccessCode and Key are set only when the attribute is present and readable; otherwise
        // the node keeps its own values.
        if (packElement.TryExtractIntFromAttribute("accessCode", out int code))
        {
            packNode.AccessCode = code;
        }

        if (packElement.TryExtractIntFromAttribute("key", out int key))
        {
            packNode.Key = key;
        }

        // The link is stored only when this gives a non-null reference; NodeLinksCollection later
        // resolves it to a node.
        string? prototypeReference = packElement.ExtractStringFromAttribute("prototype", false);
        if (prototypeReference != null)
        {
            packNode.Links[NodeLinkType.Prototype] = prototypeReference;
        }
        return packNode;
    }

    protected override void ParseAndAddAllChildElements(XElement packElement, Node pack)
    {
        // Variables are parsed and added to the pack before the pack's own child elements are
        // processed.
        this.variableParser.ParseAndAddChildElements(packElement, pack);
        this.ParseAndAddChildElements(packElement, pack);
    }

    /// <summary>
    /// Maps the category to a node type, one per case; view categories used on a pack give instance
    /// nodes, e.g. RuntimeVectorView gives a ControlVectorInstanceItemDefinition for the runtime
    /// region. Any category not listed, Undefined included, gives a plain Module.
    /// </summary>
    private Node ParsePack(XElement packElement, Category category)
    {
        Node node;
        switch (category)
        {
            // A scope pack is a Module whose deferred action sets the scope of its control vector
            // instances from the pack's name.
            case Category.ScopeVectorInstancePack:
                node = AddScopeVectorInstance();
                break;

            case Category.BuildtimeRegionInstancePack:
                node = AddRegionInstance(packElement, RegionContentType.Build);
                break;
            case Category.RuntimeRegionInstancePack:
                node = AddRegionInstance(packElement, RegionContentType.Runtime);
                break;

            case Category.RuntimeVectorInstancePack:
                node = AddVectorInstance(packElement, RegionSelection.Runtime);
                break;
            case Category.BuildtimeVectorInstancePack:
                node = AddVectorInstance(packElement, RegionSelection.Build);
                break;

            case Category.RuntimeVectorView:
            case Category.RuntimeControlView:
            case Category.RuntimeConfigView:
                node = AddVectorInstanceItem(RegionSelection.Runtime);
                break;

            case Category.BuildtimeVectorView:
                node = AddVectorInstanceItem(RegionSelection.Build);
                break;
            case Category.BuildtimeConfigView:
                node = AddVectorInstanceItem(RegionSelection.Build);
                break;


            case Category.RuntimePointerView:
                node = AddVectorInstancePointer(RegionSelection.Runtime);
                break;
            case Category.BuildtimePointerView:
                node = AddVectorInstancePointer(RegionSelection.Build);
                break;
            case Category.BuildtimeAuxiliaryView:
                node = AddVectorInstanceAuxiliar(RegionSelection.Build);
                break;
            case Category.BuildtimeFillerView:
                node = AddVectorInstanceFiller(RegionSelection.Build);
                break;

            // These four categories share the MiscellaneousInstance type and differ only in the
            // Category set afterwards.
            case Category.RuntimeMemoryInstancePack:
            case Category.RuntimeActionInstancePack:
            case Category.DeviceIdTablePack:
            case Category.DeviceInfoEntryPack:
                node = AddMiscellaneousInstanceAuxiliar(packElement);
                break;

            case Category.ProgramCycleConfig:
                node = new ProgramCycleConfigDefinition();
                break;
            case Category.ProgramCycleControl:
                node = new ProgramCycleControlDefinition();
                break;
            case Category.CoreDumpMetaInstancePack:
                node = new CoreDumpMetaInstance();
                break;
            case Category.CoreDumpMetaDataInstancePack:
                node = new CoreDumpMetaDataInstance();
                break;
            case Category.CoreDumpDataInstancePack:
                node = AddCoreDumpDataInstance(packElement);
                break;
            default:                                                      
                node = new Module();
                break;
        }

        return node;
    }

    private Node AddCoreDumpDataInstance(XElement packElement)
    {
        int? index;
        index = null;
        if (packElement.TryExtractIntFromAttribute("index", out int result))
        {
            index = result;
        }
        else
        {
            index = packElement.ExtractIntFromAttribute("key");
        }

        var cd = new CoreDumpDataInstance();

        return cd;
    }

    /// <summary>
    /// The index is optional here: without an index attribute the instance gets null, with no
    /// fallback to key as vector and region instances have.
    /// </summary>
    private Node AddMiscellaneousInstanceAuxiliar(XElement packElement)
    {
        int? index;
        index = null;
        if (packElement.TryExtractIntFromAttribute("index", out int result))
        {
            index = result;
        }

        MiscellaneousInstance node = new MiscellaneousInstance(index);
        // Once resolution runs, this adds the instance to the Instances of its referenced
        // miscellaneous definition, if a reference is set.
        this.deferredActionResolver.AddResolveAction(node.ResolveMiscellaneousInstanceReference);

        return node;
    }

    private static Node AddVectorInstanceAuxiliar(RegionSelection regionSelection)
    {
        Node node = new ControlVectorInstanceAuxiliaryDefinition(regionSelection);
        return node;
    }
    private static Node AddVectorInstanceFiller(RegionSelection regionSelection)
    {
        Node node = new ControlVectorInstanceFillerDefinition(regionSelection);
        return node;
    }
    private static Node AddVectorInstancePointer(RegionSelection regionSelection)
    {
        Node node = new ControlVectorInstancePointerDefinition(regionSelection);
        return node;
    }
    private static Node AddVectorInstanceItem(RegionSelection regionSelection)
    {
        Node node = new ControlVectorInstanceItemDefinition(regionSelection);
        return node;
    }
    /// <summary>
    /// The index comes from the index attribute, or from key when index is absent: index="3"
    /// key="9" gives 3, and key="9" alone gives 9.
    /// </summary>
    private Node AddVectorInstance(XElement packElement, RegionSelection regionSelection)
    {
        if (!packElement.TryExtractIntFromAttribute("index", out int index))
        {
            index = packElement.ExtractIntFromAttribute("key");
        }

        ControlVectorInstanceDefinition node = new ControlVectorInstanceDefinition(index, regionSelection);
        // The method group captures this node; the resolver later calls it to add the node to its
        // control vector's Instances.
        this.deferredActionResolver.AddResolveAction(node.ResolveControlVectorInstanceReference);
        return node;
    }
    private Node AddRegionInstance(XElement packElement, RegionContentType regionContentType)
    {
        if (!packElement.TryExtractIntFromAttribute("index", out int index))
        {
            index = packElement.ExtractIntFromAttribute("key");
        }

        // Region instances follow the same index-or-key rule and register the same kind of
        // deferred back-reference, here to their region.
        RegionInstance node = new RegionInstance(index, regionContentType);
        this.deferredActionResolver.AddResolveAction(node.ResolveRegionInstanceReference);
        return node;
    }

    private Node AddScopeVectorInstance()
    {
        Node node = new Module();
        // The Module is still empty at this point, so setting the scope has to wait until its
        // instances have been parsed under it.
        this.deferredActionResolver.AddResolveAction(node.ResolveControlVectorInstanceScope);

        return node;
    }
}
