/*
 * Holds three shared double constants for this map namespace, with no logic.
 */
namespace Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids.Map {
	public static class MapConstants {
		public const double OneMeterInLatitude = 0.00001;
		public const double HalfKmInDegrees = 0.005;
		public const double MarginForMapRatio = 1.5;
	}
}
