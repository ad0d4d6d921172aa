/*
 * Serializable data contract pairing one noise rating with a minimum and maximum level, sent
 * inside a configuration set.
 */
namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager
{
	using System.Runtime.Serialization;

	[DataContract]
	public class InSituAudiometryNoiseRatingConfiguration
	{
		[DataMember]
		public InSituAudiometryNoiseRating LevelIdentifier { get; set; }

		[DataMember]
		public double MinLevel { get; set; }

		[DataMember]
		public double MaxLevel { get; set; }
	}
}
