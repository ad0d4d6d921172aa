/*
 * Holds one serializable string property, UpdatePackageJson, as the update package's content.
 */
using System.Runtime.Serialization;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.DeviceDataUpdate
{
    [DataContract]
    public class DeviceDataUpdatePackage
    {
        [DataMember]
        public string UpdatePackageJson { get; set; }
    }
}
