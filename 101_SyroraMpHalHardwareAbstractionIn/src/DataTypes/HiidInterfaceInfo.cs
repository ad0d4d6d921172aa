/*
 * Pairs an XML document with its Version, as IHiidModelProvider.GetCompatibleHiidInterface returns
 * them; both members are serialized.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes
{
    [DataContract]
    public class HiidInterfaceInfo
    {
        [DataMember]
        public XElement Document { get; set; }

        [DataMember]
        public Version Version { get; set; }
    }
}
