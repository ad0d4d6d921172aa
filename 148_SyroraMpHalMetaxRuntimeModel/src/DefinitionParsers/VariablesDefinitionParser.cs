/*
 * Builds a VariableDefinition from each variable element, giving it a new value id, its layout
 * attributes, and name links to its variable info, locator, converter and prototype for later
 * resolution. A primitive variable without a locator link takes one from an ancestor. A primitive
 * variable with a locator link inside a runtime control vector item gets a deferred step that may
 * wrap its locator provider.
 */
using System;
using System.Xml.Linq;
using Syrora.MpHal.MetaxRuntimeModel.Util;

namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

internal class VariablesDefinitionParser : DefinitionParser, IVariablesDefinitionParser
{
    private readonly IVariableValueIdFactory valueIdFactory;

    // A hack for supporting legacy model data.
    private readonly INodeDeferredActionResolver deferredActionResolver;

    internal VariablesDefinitionParser(IVariableValueIdFactory valueIdFactory, INodeDeferredActionResolver deferredActionResolver)
    {
        // Construction fails with ArgumentNullException when no id factory is given, since every
        // parsed variable takes an id from it.
        ArgumentNullException.ThrowIfNull(valueIdFactory, nameof(valueIdFactory));
        this.valueIdFactory = valueIdFactory;
        this.deferredActionResolver = deferredActionResolver;
    }

    protected override string ElementName => "variable";
    protected override string EnumerableElementName => "variables";

    protected override Node ParseSpecific(XElement element, Node parent)
    {
        return this.ParseVariableAndLinks(element, parent);
    }

    private VariableDefinition ParseVariableAndLinks(XElement variableElement, Node parent)
    {
        // Address and wo default to 0 when they are missing or unreadable.
        if (!variableElement.TryExtractIntFromAttribute("address", out int address))
        {
            address = 0;
        }

        if (!variableElement.TryExtractIntFromAttribute("wo", out int wo))
        {
            wo = 0;
        }

        var variable = new VariableDefinition()
        {
            Id = this.valueIdFactory.CreateNewValueId(),
            Name = variableElement.ExtractStringFromAttribute("name", true),
            Kind = variableElement.ExtractStringFromAttribute("kind"),
            Extent = variableElement.ExtractIntFromAttribute("extent"),
            Address = address,
            Wo = wo,
            Dimensions = variableElement.ExtractIntArrayFromAttribute("dimensions"),
            Distances = variableElement.ExtractIntArrayFromAttribute("distances"),
            Extents = variableElement.ExtractIntArrayFromAttribute("extents")
        };

        variableElement.TryExtractBoolFromAttribute("volatile", out bool isVolatile);
        variable.Volatile = isVolatile;

        // Links are stored as names only; NodeLinksCollection.ResolveLinks turns them into node
        // references once the whole tree exists.
        variable.Links[NodeLinkType.VariableInfo] = variableElement.ExtractStringFromAttribute("varInfo");

        string? strLocInfo = variableElement.ExtractStringFromAttribute("locInfo", false);
        variable.Links[NodeLinkType.Locator] = strLocInfo;
        variable.Links[NodeLinkType.Converter] = variableElement.ExtractStringFromAttribute("convInfo");
        variable.Links[NodeLinkType.Prototype] = variableElement.ExtractStringFromAttribute("prototype");

        // A primitive with no locInfo gets its provider immediately from
        // FindSopiLocatorInAncestors on the parent.
        if (strLocInfo == null && variable.Kind == "primitive")
        {
            variable.LocatorProvider = parent.FindSopiLocatorInAncestors();
        }

        // This step is deferred because a variable with a locInfo gets no provider here, so
        // GetLocator can only see the linked locator after the links are resolved.
        if (strLocInfo != null && variable.Kind == "primitive" && parent.IsAncestorRuntimeControlVectorItem())
        {
            // A hack for supporting legacy model data.
            this.deferredActionResolver.AddResolveAction(() => UpdateControlVectorItemLocater(variable));
        }

        return variable;
    }

    /// <summary>
    /// Wraps the provider only when the resolved locator is of kind NoC, which comes from a "ram"
    /// locator. After wrapping, requests without activation still go to the original provider, and
    /// activation requests get a RegionActivationRamLocator at the variable's address. Any other
    /// kind, or a null locator, leaves the provider as it was.
    /// </summary>
    private void UpdateControlVectorItemLocater(VariableDefinition variable)
    {
        Locator? existingLocator = variable.GetLocator();
        if (existingLocator != null && existingLocator.Kind == LocatorType.NoC)
        {
            var activateRegionLocator = new RegionActivationRamLocator()
            {
                Address = variable.Address
            };

            variable.LocatorProvider = new RegionActivationRamLocatorProvider(variable.LocatorProvider, activateRegionLocator);
        }
    }

    protected override void ParseAndAddAllChildElements(XElement element, Node variableDefinition)
    {
        ParseAndAddChildElements(element, variableDefinition);
    }
}
