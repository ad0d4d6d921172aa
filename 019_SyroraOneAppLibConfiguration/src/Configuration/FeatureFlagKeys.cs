/*
 * Configuration key names kept as constants. Four of them match keys AppConfiguration reads;
 * VolumePersistencyKey is not read there.
 */
namespace Syrora.OneApp.Lib.Configuration.Configuration
{
	public static class FeatureFlagKeys
	{
		public const string SoundBoosterKey = "FeatureToggle_SoundBoosterEnabled";
		public const string MultipleTvaKey = "FeatureToggle_MultipleTvaEnabled";
		public const string VolumePersistencyKey = "FeatureToggle_VolumePersistencyEnabled";
		public const string ConsumerSupportKey = "FeatureToggle_ConsumerSupportEnabled";
		public const string ClearBluetoothCacheAndroid13EnabledKey = "FeatureToggle_ClearBluetoothCacheAndroid13Enabled";
	}
}
