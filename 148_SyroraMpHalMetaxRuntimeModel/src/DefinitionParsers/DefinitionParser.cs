/*
 * Base for parsers that turn one named XML element into a Node. Parse checks that the element's
 * name matches, builds the node through ParseSpecific, attaches it to the parent and then lets the
 * subclass parse its children. EnumerateChildElements and ParseAndAddChildElements run Parse over
 * every element of a collection element.
 */
using System.Xml.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

internal partial interface IDefinitionParser
{
    Node Parse(XElement element, Node parent);
}

internal abstract class DefinitionParser : IDefinitionParser
{
    /// <summary>
    /// Shared by subclasses for locale-independent number formatting.
    /// </summary>
    protected static System.Globalization.CultureInfo InvariantCulture = System.Globalization.CultureInfo.InvariantCulture;

    protected abstract string ElementName { get; }
    protected abstract string EnumerableElementName { get; }

    protected abstract Node? ParseSpecific(XElement element, Node? parent);

    /// <summary>
    /// Adds all well defined child elements.
    /// </summary>
    /// <param name="element"></param>
    /// <param name="elementNode"></param>
    protected abstract void ParseAndAddAllChildElements(XElement element, Node? elementNode);

    public Node Parse(XElement element, Node parent)
    {
        // A null element yields a null result instead of an exception.
        if (element == null) return null;

        if (element.Name != ElementName)
        {
            throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "The name of the element must be '{0}'", ElementName), nameof(element));
        }

        // A null node from ParseSpecific skips both attaching and child parsing.
        var elementNode = ParseSpecific(element, parent);

        if (elementNode != null)
        {
            // The node is attached before its children are parsed, so child parsing sees it
            // already in the tree. A null parent leaves it detached.
            parent?.AddChild(elementNode);

            ParseAndAddAllChildElements(element, elementNode);
        }


        return elementNode;

    }

    /// <summary>
    /// Accepts either the collection element itself or an element containing it. In the second case
    /// only the first matching collection child is used. With neither, the result is empty.
    /// </summary>
    public IEnumerable<XElement> EnumerateChildElements(XElement element)
    {
        ArgumentNullException.ThrowIfNull(element, nameof(element));

        if (element.Name == EnumerableElementName)
        {
            return element.Elements();
        }

        var childElement = element.Element(EnumerableElementName);

        if (childElement != null)
        {
            return childElement.Elements();
        }

        return Enumerable.Empty<XElement>();
    }

    public void ParseAndAddChildElements(XElement element, Node? parent)
    {
        foreach (var childElement in EnumerateChildElements(element))
        {
            // Each child goes through Parse, so any child whose name differs from ElementName
            // raises ArgumentException.
            Parse(childElement, parent);
        }
    }
}
