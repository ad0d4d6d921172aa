/*
 * Builds a definition model from an XML interface element. The parser first turns the element and
 * the requested version into a node tree. ProdRegsDefinition then wraps that tree, using the
 * shared property factory to create property definitions and the bit size calculator to size the
 * program scope fields.
 */
using System;
using System.Xml.Linq;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    internal class ProdRegsDefinitionFactory : IProdRegsDefinitionFactory
    {
        private readonly IProdRegsDefinitionParser parser;
        private readonly IPropertyDefinitionFactory propertyDefinitionFactory;
        private readonly IBitSizeCalculator bitSizeCalculator;

        public ProdRegsDefinitionFactory(IProdRegsDefinitionParser parser, IPropertyDefinitionFactory propertyDefinitionFactory, IBitSizeCalculator bitSizeCalculator)
        {
            ArgumentNullException.ThrowIfNull(parser, nameof(parser));
            ArgumentNullException.ThrowIfNull(propertyDefinitionFactory, nameof(propertyDefinitionFactory));
            ArgumentNullException.ThrowIfNull(bitSizeCalculator, nameof(bitSizeCalculator));

            this.parser = parser;
            this.propertyDefinitionFactory = propertyDefinitionFactory;
            this.bitSizeCalculator = bitSizeCalculator;
        }

        public IProdRegsDefinition Create(XElement prodRegsInterface, Version version)
        {
            // Only the element is checked for null; the version is passed to the parser unchecked.
            ArgumentNullException.ThrowIfNull(prodRegsInterface, nameof(prodRegsInterface));

            var root = parser.Parse(prodRegsInterface, version);
            return new ProdRegsDefinition(root, propertyDefinitionFactory, bitSizeCalculator);
        }
    }
}
