/*
 * Builds an AnnotationInfo node from an annoInfo element's name, summary and description
 * attributes, with a missing summary or description stored as an empty string; nested elements are
 * never parsed as child nodes.
 */
using System.Xml.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

internal class AnnoInfosDefinitionParser : DefinitionParser
{
    protected override string ElementName => "annoInfo";

    protected override string EnumerableElementName => "annoInfos";

    protected override Node? ParseSpecific(XElement annoInfoElement, Node? parent)
    {
        return new AnnotationInfo
        {
            Name = annoInfoElement.ExtractStringFromAttribute("name", true),
            Summary = annoInfoElement.ExtractStringFromAttribute("summary", false) ?? string.Empty,
            Description = annoInfoElement.ExtractStringFromAttribute("description", false) ?? string.Empty
        };
    }

    /// <summary>
    /// Left empty, so an annoInfo node gets no children from Parse.
    /// </summary>
    protected override void ParseAndAddAllChildElements(XElement element, Node? elementNode)
    {
    }
}
