/*
 * Turns each locInfo element into a LocatorInfo node holding one Locator per nested locator
 * element, choosing the locator type and its extra attributes from the kind attribute. Variables
 * name this node in their locInfo attribute, and NodeLinksCollection.ResolveLinks later assigns it
 * to them as their LocatorProvider.
 */
using System;
using System.Xml.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

internal class LocatorsDefinitionParser : DefinitionParser
{
    protected override string ElementName => "locInfo";
    protected override string EnumerableElementName => "locInfos";

    protected override Node ParseSpecific(XElement locInfoElement, Node parent)
    {
        LocatorInfo locInfo = new LocatorInfo()
        {
            Name = locInfoElement.ExtractStringFromAttribute("name", true)
        };

        // Descendants matches locator elements at any depth below locInfo, not only direct
        // children.
        foreach (XElement locatorElement in locInfoElement.Descendants("locator"))
        {
            Locator locator = new Locator();
            string kind = locatorElement.ExtractStringFromAttribute("kind", true)!;
            switch (kind)
            {
                case "nvram_fs":
                    locator.Kind = LocatorType.File;
                    locator.FileIndex = locatorElement.ExtractIntFromAttribute("index");
                    break;
                case "nvram_diet":
                    locator.Kind = LocatorType.Diet;
                    locator.DietIndex = locatorElement.ExtractIntFromAttribute("index");
                    break;
                case "nvram_raw":
                    locator.Kind = LocatorType.Raw;
                    break;
                // A "ram" locator becomes the NoC kind, the only kind that
                // VariablesDefinitionParser wraps in a region-activation provider for variables
                // inside runtime control vector items.
                case "ram":
                    locator.Kind = LocatorType.NoC;
                    locator.Link = locatorElement.ExtractStringFromAttribute("connectionPort", true)!;
                    locator.Offset = locatorElement.ExtractIntFromAttribute("offset");
                    string? strRoute = locatorElement.ExtractStringFromAttribute("route", true);
                    locator.Route = new Route(strRoute!);
                    break;
                // An unrecognised kind aborts the whole parse rather than skipping that one
                // locator.
                default:
                    throw new InvalidOperationException("Invalid locator kind");
            }
            locInfo.AddLocator(locator);
        }
        return locInfo;
    }
    /// <summary>
    /// Locators are consumed inside ParseSpecific, so no further child nodes are added here.
    /// </summary>
    protected override void ParseAndAddAllChildElements(XElement element, Node elementNode)
    {
    }
}
