/*
 * Carries one property's metadata: name, unit, type, value range, precision, dimensions,
 * frequencies, restrictions and byte and bit sizes.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    internal interface IPropertyDefinition
    {
        string Name { get; set; }
        string UnitName { get; set; }
        PropertyType Type { get; set; }
        double MinValue { get; set; }
        double MaxValue { get; set; }
        int Precision { get; set; }
        IEnumerable<int> Dimensions { get; set; }
        IEnumerable<double> Frequencies { get; set; }
        string[] Restrictions { get; set; }
        int MaxBytes { get; set; }
        /// <summary>
        /// The first IBitSizeCalculator overload takes exactly the type, range, precision,
        /// restrictions and byte limit held here, so this width can be derived from them.
        /// </summary>
        int BitSize { get; set; }
        int MaxBytesHeaderSize { get; set; }
    }
}
