/*
 * Serializable record of one bonded device; its DeviceHandle is the same int that
 * RemoveBondedStreamingDeviceAsync takes.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.HIConnectionManager
{
	[DataContract]
	public class BondedDeviceInfo
	{
		[DataMember]
		public int DeviceHandle { get; set; }

		[DataMember]
		public byte[] MacAddress { get; set; }

		[DataMember]
		public BondedDeviceType BondedDeviceType { get; set; }
	}
}
