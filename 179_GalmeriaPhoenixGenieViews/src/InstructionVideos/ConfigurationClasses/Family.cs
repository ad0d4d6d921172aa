using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews.InstructionVideos.ConfigurationClasses
{
	/// <summary>
	/// Each family is an XML element carrying its name as an attribute.
	/// </summary>
	[Serializable]
	public class Family
	{
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>
		/// The name.
		///</value>
		[XmlAttribute]
		public string Name { get; set; }
	}
}
