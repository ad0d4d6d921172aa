/*
 * Serializable detection result that adds a Version, a recoverable-settings flag and an open
 * name-to-object DetectInformation map to the inherited Port.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.HIConnectionManager
{
	/// <summary>
	/// DetectInformation holds object values, so DataContractSerializer must be told each concrete
	/// type it may meet; a value of a type not listed here, such as a long or a List, fails to
	/// serialize unless it is made known another way.
	/// </summary>
	[DataContract]
	[KnownType(typeof(bool))]
	[KnownType(typeof(DateTime))]
	[KnownType(typeof(double))]
	[KnownType(typeof(int))]
	[KnownType(typeof(double[][]))]
	[KnownType(typeof(int[][]))]
	[KnownType(typeof(string))]
	[KnownType(typeof(uint))]
	[KnownType(typeof(double[]))]
	[KnownType(typeof(int[]))]
	[KnownType(typeof(string[]))]
	[KnownType(typeof(object[]))]
	[KnownType(typeof(Version))]
	[KnownType(typeof(Dictionary<string, object>))]
	[KnownType(typeof(System.Collections.ObjectModel.ReadOnlyDictionary<string, object>))]
	public class DetectedInstrument : DetectedInstrumentBase
	{
		[DataMember]
		public Version Version { get; set; }

		[DataMember]
		public bool RecoverableSettingsFound { get; set; }

		[DataMember]
		public IReadOnlyDictionary<string, object> DetectInformation { get; set; }
	}
}
