/*
 * Serializable detection result for one instrument kind that adds identity fields to the inherited
 * Port: manufacturer, family, style, options, side, core version data, serial and manufacturing
 * country and year. Numbers are uint and text is string. Every property is a DataMember with no
 * Name set, so DataContractSerializer writes it under the property name, and renaming a property
 * changes the wire format.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.HIConnectionManager
{
	[DataContract]
	public class DetectedFusionJump3Instrument : DetectedInstrumentBase
	{
		[DataMember]
		public uint ManufacturerId { get; set; }

		[DataMember]
		public uint FamilyIdB1 { get; set; }

		[DataMember]
		public uint FamilyIdB0 { get; set; }

		[DataMember]
		public uint StyleId { get; set; }

		[DataMember]
		public uint Options { get; set; }

		[DataMember]
		public uint Side { get; set; }

		[DataMember]
		public uint CoreVersion { get; set; }

		[DataMember]
		public uint CoreRevision { get; set; }

		[DataMember]
		public string CoreReference { get; set; }

		[DataMember]
		public string CoreTarget { get; set; }

		[DataMember]
		public uint Serial { get; set; }

		[DataMember]
		public uint CountryOfManufacturing { get; set; }

		[DataMember]
		public uint YearOfManufacturing { get; set; }

		[DataMember]
		public string Chip { get; set; }
	}
}
