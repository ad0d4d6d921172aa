using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews.InstructionVideos.ConfigurationClasses
{
	/// <summary>
	/// Serialized as an XML element whose Id is read from an attribute.
	/// </summary>
	[Serializable]
	public class File
	{
		/// <summary>
		/// Gets or sets the ID.
		/// </summary>
		/// <value>
		/// The ID.
		///</value>
		[XmlAttribute]
		public string Id { get; set; }
	}
}
