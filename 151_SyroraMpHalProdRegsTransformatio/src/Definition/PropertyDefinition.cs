using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    /// <summary>
    /// This class encapsulates the <see cref="IPropertyDefinition"/> interface.
    /// </summary>
    internal class PropertyDefinition : IPropertyDefinition
    {
        /// <summary>
        /// Gets or Sets the name of the Feature.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or Sets the Unit that the Feature is under.
        /// </summary>
        public string UnitName { get; set; }

        /// <summary>
        /// Gets or Sets the Variable Type of the Feature.
        /// </summary>
        public PropertyType Type { get; set; }

        /// <summary>
        /// Gets or Sets the Minimum Value of the Feature.
        /// </summary>
        public double MinValue { get; set; }

        /// <summary>
        /// Gets or Sets the Maximum Value of the Feature.
        /// </summary>
        public double MaxValue { get; set; }

        /// <summary>
        /// Gets or Sets the Precision of the Feature.
        /// </summary>
        public int Precision { get; set; }

        /// <summary>
        /// Gets or Sets the Dimensions that the Feature current have.
        /// </summary>
        /// <remarks>
        /// This variable is currently unused in the Product Settings,
        /// and this parameter should be considered unused by any generators, etc.
        /// </remarks>
        public IEnumerable<int> Dimensions { get; set; }

        /// <summary>
        /// Gets or Sets the Frequencies that the Feature is defined for.
        /// </summary>
        public IEnumerable<double> Frequencies { get; set; }

        /// <summary>
        /// Gets or Sets the set of Restrictions that the Feature have.<br />
        /// If this Features Variable Type is a 'Spectrum', then Dirac Delta is supported;
        /// As such if no Restrictions are set; then both Dirac Delta and a 'plot' are unrestrictive.<br />
        /// If this Features Variable Type is a BOOL/Boolean, True and False are supported.
        /// If this Features Variable Type is a Double or String, then no restrictions are applied;
        /// but if specified, only these values are acceptable. 
        /// </summary>
        public string[] Restrictions { get; set; }

        /// <summary>
        /// Gets or Sets the Max Byte length.
        /// </summary>
        /// <remarks> This value is only when dealing with a String, curve and matrix objects.</remarks>
        public int MaxBytes { get; set; }

        /// <summary>
        /// Gets or Sets the BitSize of the Feature.
        /// </summary>
        public int BitSize { get; set; }

        /// <summary>
        /// Gets or Sets the Max Byte length of the variable header.
        /// </summary>
        /// <remarks> This value is only set when dealing with a Vector, Matrix, String, Spectrum objects, in other cases this value will be zero. </remarks>
        public int MaxBytesHeaderSize { get; set; }
    }
}
