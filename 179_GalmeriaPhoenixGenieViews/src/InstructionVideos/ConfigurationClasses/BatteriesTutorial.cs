using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews.InstructionVideos.ConfigurationClasses
{
	/// <summary>
	/// Defines the structure of the Batteries Tutorial video file configuration.
	/// </summary>
	[Serializable]
	public class BatteriesTutorial
	{
		/// <summary>
		/// Gets or sets the videos configured.
		/// </summary>
		/// <value>
		/// The videos configured.
		/// </value>
		[XmlElement("File")]
		public BatteriesTutorialFile[] Videos { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="BatteriesTutorial"/> class.
		/// </summary>
		public BatteriesTutorial()
		{
			// Starts empty so a document with no File elements leaves a zero-length array, not
			// null.
			Videos = [];
		}
	}
}
