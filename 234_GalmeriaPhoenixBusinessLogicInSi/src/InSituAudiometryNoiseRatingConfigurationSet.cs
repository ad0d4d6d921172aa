/*
 * Serializable array of noise rating bounds, with an indexer that looks up an entry by its rating.
 */
namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager
{
	using System.Linq;
	using System.Runtime.Serialization;

	[DataContract]
	public class InSituAudiometryNoiseRatingConfigurationSet
	{
		[DataMember]
		public InSituAudiometryNoiseRatingConfiguration[] NoiseRatings { get; set; }

		/// <summary>
		/// Returns null if no entry has the rating. Throws if two entries share it or if
		/// NoiseRatings is null.
		/// </summary>
		public InSituAudiometryNoiseRatingConfiguration this[InSituAudiometryNoiseRating noiseRating] => NoiseRatings.SingleOrDefault(item => item.LevelIdentifier == noiseRating);
	}
}
