/*
 * Parses an XML metadata element into a root definition node for a given version.
 */
using System;
using System.Xml.Linq;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    internal interface IProdRegsDefinitionParser
    {
        ProdRegsDefinitionNode Parse(XElement prodRegsMetadata, Version version);
    }
}
