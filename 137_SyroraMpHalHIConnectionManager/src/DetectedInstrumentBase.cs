/*
 * Serializable base of the three detected-instrument results here, holding only the Port.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.HIConnectionManager
{
	[DataContract]
	public class DetectedInstrumentBase
	{
		[DataMember]
		public string Port { get; set; }
	}
}
