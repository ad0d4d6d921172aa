/*
 * Identifies a service by name, unsigned numeric id and Version; IUtlServiceContractProvider takes
 * only the id and version as lookup keys.
 */
using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes
{
    [DataContract]
    public class UtlServiceIdentification
    {
        [DataMember]
        public string ServiceName { get; set; }
        
        [DataMember]
        public uint ServiceId { get; set; }
        
        [DataMember]
        public Version Version { get; set; }
    }
}
