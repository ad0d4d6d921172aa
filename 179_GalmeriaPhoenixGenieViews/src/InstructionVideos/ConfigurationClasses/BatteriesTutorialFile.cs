using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews.InstructionVideos.ConfigurationClasses
{
	/// <summary>
	/// Defines the structure of the a video file configuration.
	/// </summary>
	[Serializable]
	public class BatteriesTutorialFile : File
	{
		/// <summary>
		/// Gets or sets a value indicating whether this file is the default.
		/// </summary>
		/// <value>
		/// <c>true</c> if the file is the default; otherwise, <c>false</c>.
		/// </value>
		[XmlAttribute]
		public bool Default { get; set; }

		/// <summary>
		/// Gets or sets the families.
		/// </summary>
		/// <value>
		/// The families.
		/// </value>
		[XmlElement("Family")]
		public Family[] Families { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="BatteriesTutorialFile"/> class.
		/// </summary>
		public BatteriesTutorialFile()
		{
			// Starts empty so a file with no Family elements leaves a zero-length array, not null.
			Families = [];
		}
	}
}
