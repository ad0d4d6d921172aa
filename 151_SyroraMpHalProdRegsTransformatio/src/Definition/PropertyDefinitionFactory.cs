/*
 * Turns a parsed property node and its unit node into a flat IPropertyDefinition. It copies the
 * parsed attributes, takes UnitName from the unitNode argument, and asks the injected bit size
 * calculator for two widths: one for the value itself and one for a byte-length header.
 */
using System;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    internal class PropertyDefinitionFactory : IPropertyDefinitionFactory
    {
        private readonly IBitSizeCalculator bitSizeCalculator;

        public PropertyDefinitionFactory(IBitSizeCalculator bitSizeCalculator)
        {
            // Create calls the calculator twice for every property, so a missing calculator fails
            // here at construction instead of on the first Create.
            ArgumentNullException.ThrowIfNull(bitSizeCalculator, "bitSizeCalculator");

            this.bitSizeCalculator = bitSizeCalculator;
        }

        public IPropertyDefinition Create(UnitDefinitionNode unitNode, PropertyDefinitionNode propertyNode)
        {
            ArgumentNullException.ThrowIfNull(unitNode, "unitNode");
            ArgumentNullException.ThrowIfNull(propertyNode, "propertyNode");

            // MaxBytesHeaderSize is the calculator's bit size for a scalar Int ranging from 0 to
            // MaxBytes, with precision 0 and no restrictions. That is the width needed to hold a
            // byte count up to MaxBytes. With MaxBytes 0 the range is 0 to 0.
            var propertyDefinition = new PropertyDefinition
                                         {
                                             Name = propertyNode.Name, 
                                             UnitName = unitNode.Name,
                                             Type = propertyNode.Type,
                                             MinValue = propertyNode.MinValue,
                                             MaxValue = propertyNode.MaxValue,
                                             Precision = propertyNode.Precision,
                                             Dimensions = propertyNode.Dimensions,
                                             Frequencies = propertyNode.Frequencies,
                                             MaxBytes = propertyNode.MaxBytes,
                                             Restrictions = propertyNode.Restrictions,
                                             BitSize = this.bitSizeCalculator.Calculate(propertyNode.Type, propertyNode.MinValue, propertyNode.MaxValue, propertyNode.Precision, propertyNode.Restrictions,propertyNode.MaxBytes),
                                             MaxBytesHeaderSize = this.bitSizeCalculator.Calculate(new PropertyType { Format = FormatType.Scalar, Kind = KindType.Int}, 0,propertyNode.MaxBytes,0,null, 0)
                                         };
            return propertyDefinition;
        }
    }
}
