namespace Syrora.MpConfig
{
    using System.Xml.Linq;

    /// <summary>
    /// Encapsulation for the transformations rules in the Diframa1 data format.
    /// </summary>
    public class HwTransformationsPackage
    {
        /// <summary>
        /// Gets or sets the transformation rules.
        /// </summary>
        /// <value>
        /// Transformation rules in the Diframa1 data format.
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
