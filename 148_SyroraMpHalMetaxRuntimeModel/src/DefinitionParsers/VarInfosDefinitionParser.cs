/*
 * Builds a VariableDefinitionInfo from each varInfo element, reading its optional primitive,
 * storage and access child elements and using defaults for whatever is missing. Variables reach
 * these nodes through their varInfo link.
 */
using System.Xml.Linq;


namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

internal class VarInfosDefinitionParser : DefinitionParser
{
    protected override string ElementName => "varInfo";
    protected override string EnumerableElementName => "varInfos";

    protected override Node ParseSpecific(XElement varInfoElement, Node parent)
    {
        return new VariableDefinitionInfo()
        {
            Name = varInfoElement.ExtractStringFromAttribute("name", true),
            Primitive = ParsePrimitive(varInfoElement),
            Storage = ParseStorage(varInfoElement),
            Access = ParseAccess(varInfoElement),
        };
    }

    /// <summary>
    /// Without a primitive child the result is null, unlike storage and access, which fall back to
    /// new default objects.
    /// </summary>
    private static Primitive? ParsePrimitive(XElement item)
    {
        Primitive result = new Primitive();
        XElement? primitive = item.Element("primitive");
        if (primitive == null)
        {
            return null;
        }

        result.Ewl = primitive.ExtractIntFromAttribute("ewl");
        result.Iwl = primitive.ExtractIntFromAttribute("iwl");
        // The sign attribute is matched ignoring case, so "tc" and "TC" give the same value, with
        // SignEncoding.Tc passed as the fallback.
        result.Sign = primitive.ExtractEnumFromAttribute<SignEncoding>(
            "sign",
            SignEncoding.Tc,
            ignoreCase: true);
        result.Wl = primitive.ExtractIntFromAttribute("wl");
        return result;
    }

    private static Storage ParseStorage(XElement item)
    {
        // Element returns only the first direct child with that name, so any further storage
        // elements are ignored.
        XElement? storageElement = item.Element("storage");
        if (storageElement == null)
        {
            return new Storage();
        }

        // Only the endian attribute is read from storage, with Endian.Big passed as the fallback.
        Endian endian = storageElement.ExtractEnumFromAttribute(
            "endian",
            Endian.Big);

        var result = new Storage
        {
            Orientation = endian
        };

        return result;
    }

    private static Access ParseAccess(XElement item)
    {
        XElement? access = item.Element("access");
        if (access == null)
        {
            return new Access();
        }

        // A missing or unreadable immutable flag counts as false, and a missing or unreadable code
        // counts as 0.
        if (!access.TryExtractBoolFromAttribute("immutable", out bool immutable))
        {
            immutable = false;
        }

        if (!access.TryExtractIntFromAttribute("code", out int code))
        {
            code = 0;
        }

        var result = new Access
        {
            Immutable = immutable,
            Code = code,
            Physical = access.ExtractStringFromAttribute("physical"),
            Runtime = access.ExtractStringFromAttribute("runtime"),
            Atomic = access.ExtractStringFromAttribute("atomic"),
            Action = access.ExtractStringFromAttribute("action")
        };

        return result;
    }

    /// <summary>
    /// varInfo nodes have no child nodes to add.
    /// </summary>
    protected override void ParseAndAddAllChildElements(XElement element, Node elementNode)
    {
    }
}
