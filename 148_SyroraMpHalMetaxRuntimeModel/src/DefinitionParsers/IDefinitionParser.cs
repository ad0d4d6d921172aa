/*
 * Declares a parser that reads an XML element's children into a parent node.
 */
using System.Xml.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers
{
    internal partial interface IDefinitionParser
    {
        void ParseAndAddChildElements(XElement element, Node parent);
    }
}
