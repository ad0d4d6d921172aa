/*
 * Serializable detection result for a partial instrument, carrying an UpdateId Guid besides its
 * Port.
 */
using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.HIConnectionManager
{
	[DataContract]
	public class DetectedPartialInstrument : DetectedInstrumentBase
	{
		[DataMember]
		public Guid UpdateId { get; set; }
	}
}
