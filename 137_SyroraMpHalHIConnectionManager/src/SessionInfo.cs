/*
 * Serializable data about the calling application, passed to CreateSession.
 */
using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.HIConnectionManager
{
	[DataContract]
	public class SessionInfo
	{
		[DataMember]
		public int ApplicationId { get; set; }

		[DataMember]
		public Version ApplicationVersion { get; set; }

		/// <summary>
		/// The "Unknown" default applies only when the object is constructed in code;
		/// DataContractSerializer skips constructors and initializers, so a deserialized instance
		/// that lacks this member has null here.
		/// </summary>
		[DataMember]
		public string ApplicationReleaseType { get; set; } = "Unknown";
	}
}
