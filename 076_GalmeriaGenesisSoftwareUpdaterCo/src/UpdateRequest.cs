/*
 * Data contract carrying the client's identity, market, OS and installed products to the update
 * service.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

#pragma warning disable 1591

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	[DataContract]
	public class UpdateRequest
	{
		/// <summary>
		/// Not required, so a message without it deserializes as 0; UpdateRequestFactory sends 2.
		/// </summary>
		[DataMember(IsRequired = false, EmitDefaultValue = true)]
		public uint RequestVersion
		{
			get;
            set;
        }

		[DataMember]
		public Guid ClientId
		{
			get;
			set;
		}

		[DataMember]
		public string Manufacturer
		{
			get;
			set;
		}

		[DataMember]
		public string OEM
		{
			get;
			set;
		}

		[DataMember]
		public string Customer
		{
			get;
			set;
		}

		[DataMember]
		public string OS
		{
			get;
			set;
		}

		[DataMember]
		public string Locale
		{
			get;
			set;
		}

		[DataMember]
		public string Market
		{
			get;
			set;
		}

		/// <summary>
		/// UpdateRequestFactory always fills this with at least one entry or throws.
		/// </summary>
		[DataMember]
		public IList<InstalledSoftware> Software
		{
			get;
			set;
		}

	}
}
