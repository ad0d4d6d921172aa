namespace Syrora.MpConfig
{
    using System.Xml.Linq;

    /// <summary>
    /// Encapsulation for transformations rules in the ProdRegs.cfg format
    /// </summary>
    public class ProdRegsTransformationsPackage
    {
        /// <summary>
        /// Gets or sets the package scope translation. Contains register -> parameter mappings.
        /// </summary>
        /// <value>
        /// The package scope translation that contains the register -> parameter mappings.
        /// </value>
        public XElement ScopeTranslation { get; set; }

        /// <summary>
        /// Gets or sets the transformation rules.
        /// </summary>
        /// <value>
        /// Transformation rules in the ProdRegs.cfg format.
        /// </value>
        public XElement[] TransformationParts { get; set; }

        /// <summary>
        /// Gets or sets the version of the package.
        /// </summary>
        public System.Version PackageVersion { get; set; }

        /// <summary>
        /// Gets or sets the generation of the package. The generation is an indicator from R&D tagged on file system storages and packages.
        /// </summary>
        public System.Version Generation { get; set; }
    }
}
