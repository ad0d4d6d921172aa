/*
 * Builds a definition object from an XML interface element for a given version.
 */
using System;
using System.Xml.Linq;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    internal interface IProdRegsDefinitionFactory
    {
        IProdRegsDefinition Create(XElement prodRegsInterface, Version version);
    }
}
