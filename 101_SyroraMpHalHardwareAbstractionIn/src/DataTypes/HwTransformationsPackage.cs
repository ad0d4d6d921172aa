/*
 * Bundles an array of XML transformation parts with the package version and generation, as
 * ITransformationModelProvider.GetHwTransformationsPackage returns them. The array and both
 * versions are null until assigned.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes
{
    [DataContract]
    public class HwTransformationsPackage
    {
        [DataMember]
        public XElement[] TransformationParts { get; set; }
        
        [DataMember]
        public Version PackageVersion { get; set; }
        
        [DataMember]
        public Version Generation { get; set; }
    }
}
