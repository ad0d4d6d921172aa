/*
 * Data contract for one installed product: its folder name and four version numbers, filled by
 * UpdateRequestFactory from that product's version file.
 */
using System.Runtime.Serialization;

#pragma warning disable 1591

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	[DataContract]
	public class InstalledSoftware
	{
		[DataMember]
		public int Major
		{
			get;
			set;
		}
		
		[DataMember]
		public int Minor
		{
			get;
			set;
		}

		[DataMember]
		public int Build
		{
			get;
			set;
		}

		[DataMember]
		public int Revision
		{
			get;
			set;
		}

		[DataMember]
		public string Name
		{
			get;
			set;
		}
	}
}
