/*
 * Same shape as HwTransformationsPackage plus a ScopeTranslation XML element. It is returned by
 * ITransformationModelProvider.GetProdRegsTransformationsPackage, and all four members are
 * serialized.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes
{
    [DataContract]
    public class ProdRegsTransformationsPackage
    {
        [DataMember]
        public XElement ScopeTranslation { get; set; }

        [DataMember]
        public XElement[] TransformationParts { get; set; }
        
        [DataMember]
        public Version PackageVersion { get; set; }
        
        [DataMember]
        public Version Generation { get; set; }
    }
}
