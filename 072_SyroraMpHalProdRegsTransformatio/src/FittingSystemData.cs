using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine
{
	/// <summary>
	/// Encapsulation of the serialized data to be stored in the Fitting System.
	/// </summary>
	[DataContract]
	public class FittingSystemData
	{
		/// <summary>
		/// Gets or sets the PRT version that was used to create the fitting system data.
		/// </summary>
		[DataMember]
		public Version Version { get; set; }

		/// <summary>
		/// Gets or sets the size of <see cref="SerializedData"/>.
		/// </summary>
		[DataMember]
		public int Size { get; set; }

		/// <summary>
		/// Gets or sets the CRC32 checksum of <see cref="SerializedData"/>.
		/// </summary>
		[DataMember]
		public int Checksum { get; set; }

		/// <summary>
		/// Gets or sets the serialized protobuf encoded data.
		/// </summary>
		[DataMember]
		public IEnumerable<byte> SerializedData { get; set; }
	}
}
