/*
 * Joins a service's identification (name, numeric id, version) with its XML contract document, as
 * IUtlServiceContractProvider returns them.
 */
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes
{
    [DataContract]
    public class UtlServiceContract
    {
        [DataMember]
        public UtlServiceIdentification Identification { get; set; }
        [DataMember]
        public XElement Document { get; set; }
    }
}
