/*
 * Builds a node for each view element, choosing its definition type from the category attribute,
 * then setting the kind, the name, the category and, when present, the access code and key. Child
 * parsing adds the view's variables first, then its other child elements.
 */
using System.Xml.Linq;


namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

internal class ViewDefinitionParser : DefinitionParser
{
    private readonly IVariablesDefinitionParser variableParser;

    public ViewDefinitionParser(IVariablesDefinitionParser variableParser)
    {
        this.variableParser = variableParser;
    }

    protected override string ElementName { get { return "view"; } }

    protected override string EnumerableElementName { get { return "views"; } }

    protected override Node ParseSpecific(XElement viewElement, Node parent)
    {
        // A missing category falls back to Undefined, which the default branch turns into a plain
        // Module.
        Category category = viewElement.ExtractEnumFromXmlAttribute("category", Category.Undefined);

        Node viewNode;
        // Runtime vector, control and config views all map to the runtime item definition, while
        // buildtime config and vector views both give the build item definition. A ScopeVectorView
        // becomes a runtime ControlVectorDefinition.
        switch (category)
        {
            case Category.ScopeVectorView:
                viewNode = new ControlVectorDefinition(RegionSelection.Runtime);
                break;

            case Category.RuntimeVectorView:
            case Category.RuntimeControlView:
            case Category.RuntimeConfigView:
                viewNode = new ControlVectorItemDefinition(RegionSelection.Runtime);
                break;
            case Category.BuildtimeConfigView:
                viewNode = new ControlVectorItemDefinition(RegionSelection.Build);
                break;

            case Category.BuildtimeVectorView:
                viewNode = new ControlVectorItemDefinition(RegionSelection.Build);
                break;

            case Category.RuntimePointerView:
                viewNode = new ControlVectorPointerDefinition(RegionSelection.Runtime);
                break;
            case Category.BuildtimePointerView:
                viewNode = new ControlVectorPointerDefinition(RegionSelection.Build);
                break;

            case Category.BuildtimeAuxiliaryView:
                viewNode = new ControlVectorAuxiliaryDefinition(RegionSelection.Build);
                break;

            case Category.BuildtimeRegionView:
                viewNode = new Region(RegionContentType.Build);
                break;
            case Category.RuntimeRegionView:
                viewNode = new Region(RegionContentType.Runtime);
                break;

            // Memory and action views share the Miscellaneous type and are told apart only by the
            // Category set below.
            case Category.RuntimeMemoryView:
            case Category.RuntimeActionView:
                viewNode = new Miscellaneous();
                break;

            case Category.ProgramCycleConfig:
                viewNode = new ProgramCycleConfigDefinition();
                break;
            case Category.ProgramCycleControl:
                viewNode = new ProgramCycleControlDefinition();
                break;

            // Any category not listed, such as BuildtimeFillerView, becomes a plain Module.
            default:
                viewNode = new Module();
                break;
        }

        viewNode.Kind = "View";
        viewNode.Name = viewElement.ExtractStringFromAttribute("name", true);
        viewNode.Category = category;

        // AccessCode and Key keep the node's own values when the attribute is missing or
        // unreadable; unlike packs, views record no prototype link.
        if (viewElement.TryExtractIntFromAttribute("accessCode", out int code))
        {
            viewNode.AccessCode = code;
        }

        if (viewElement.TryExtractIntFromAttribute("key", out int key))
        {
            viewNode.Key = key;
        }

        return viewNode;
    }

    protected override void ParseAndAddAllChildElements(XElement viewElement, Node view)
    {
        // Variables are parsed and added to the view before its other child elements.
        this.variableParser.ParseAndAddChildElements(viewElement, view);
        this.ParseAndAddChildElements(viewElement, view);
    }
}
