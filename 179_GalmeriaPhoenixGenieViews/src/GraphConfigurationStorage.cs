/*
 * Reads, writes and resets graph display settings through a lazily resolved preference manager,
 * with one Get/Set/Reset group per setting plus three getters that have no setter. Every call
 * builds a PreferencePath under the "Graph" category with GetPreferencePath, choosing an element
 * key and, per setting, which id arguments fill Instance and Context. Set methods read the current
 * value first and write only when it differs. Reset methods look up the default for the same path
 * and write it back without comparing. The manager is resolved on the first call that reads Value,
 * not at construction.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.Preferences;
using Galmeria.Phoenix.CommonUI.Support.Preferences.Enums;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews {

	/// <summary>
	/// Holds no cached setting values. Every getter goes to the manager, so a value changed
	/// elsewhere is seen on the next read.
	/// </summary>
	class GraphConfigurationStorage {
		/// <summary>
		/// Element keys, each naming one stored setting within Category. Changing one of these
		/// strings moves the setting to a new path, so values stored under the old name are no
		/// longer read here.
		/// </summary>
		private const string CouplerTypeKey = "CouplerType";
		private const string IncidenceAngleKey = "IncidenceAngle";
		private const string BroadbandResolutionKey = "BroadbandResolution";
		private const string GraphTypeKey = "GraphType";
		private const string SignalTypeKey = "SignalType";
		private const string AudiologicalCurvesKey = "AudiologicalCurves";
		private const string InputLevelsKey = "InputLevels";
		private const string SpeechmappingAvailableCurvesKey = "SpeechmappingAvailableCurveTypes";
		private const string FrequencyKey = "Frequency";
		private const string ShowTargetKey = "ShowTarget";
		private const string ShowFeedbackKey = "ShowFeedback";
		private const string ShowPreviousFeedbackKey = "ShowPreviousFeedback";
		/// <summary>
		/// Shared category for every path built here. GraphPreferencePaths uses the same category,
		/// and its IncidenceAnglePath and BroadbandResolutionPath have the same Element and no
		/// Instance or Context, like the paths GetIncidenceAngle and GetBroadbandResolution build.
		/// </summary>
		private const string Category = "Graph";
		/// <summary>
		/// Evaluated on first access to Value. The constructor only stores the Lazy, so creating
		/// this object does not create the manager.
		/// </summary>
		private readonly System.Lazy<IPreferenceManager> preferenceManager;

		/// <summary>
		/// Initializes a new instance of the <see cref="GraphConfigurationStorage"/> class.
		/// </summary>
		/// <param name="preferenceManager">The preference manager.</param>
		public GraphConfigurationStorage(System.Lazy<IPreferenceManager> preferenceManager) {
			this.preferenceManager = preferenceManager;
		}

		/// <summary>
		/// Element-only path with no Instance or Context, so one value covers all graphs. The same
		/// holds for incidence angle and broadband resolution below.
		/// </summary>
		public CouplerType GetCouplerType() {
			return preferenceManager.Value.GetPreference<CouplerType>(GetPreferencePath(CouplerTypeKey));
		}

		public IncidenceAngle GetIncidenceAngle() {
			return preferenceManager.Value.GetPreference<IncidenceAngle>(GetPreferencePath(IncidenceAngleKey));
		}

		public BroadbandResolution GetBroadbandResolution() {
			return preferenceManager.Value.GetPreference<BroadbandResolution>(GetPreferencePath(BroadbandResolutionKey));
		}

		/// <summary>
		/// configurationId becomes Instance and persistenceId becomes Context. groupId takes no
		/// part in the path.
		/// </summary>
		public GraphType GetGraphType(string configurationId, string groupId, string persistenceId) {
			var preferencePath = GetPreferencePath(GraphTypeKey, configurationId, persistenceId);
			return preferenceManager.Value.GetPreference<GraphType>(preferencePath);
		}

		public void SetGraphType(string configurationId, string groupId, string persistenceId, GraphType value) {
			// object.Equals boxes both enum values and compares them by value, so passing the type
			// already stored causes no write.
			if (!object.Equals(GetGraphType(configurationId, groupId, persistenceId), value)) {
				var preferencePath = GetPreferencePath(GraphTypeKey, null /* null allows patient specific preference*/, persistenceId);
				preferenceManager.Value.SetPreference(preferencePath, value);
			}
		}

		/// <summary>
		/// groupId is unused and Instance stays null. The default is fetched and written even when
		/// the path already holds it.
		/// </summary>
		public void ResetGraphType(string groupId, string persistenceId) {
			var preferencePath = GetPreferencePath(GraphTypeKey, null /* null allows patient specific preference*/, persistenceId);
			var newValue = preferenceManager.Value.GetPreferenceDefault<GraphType>(preferencePath);
			preferenceManager.Value.SetPreference(preferencePath, newValue);
		}

		/// <summary>
		/// groupId is Instance and persistenceId is Context. Input levels, frequency and
		/// audiological curves use the same layout, so each group and persistence pair keeps its
		/// own value.
		/// </summary>
		public SignalType GetSignalType(string groupId, string persistenceId) {
			var preferencePath = GetPreferencePath(SignalTypeKey, groupId, persistenceId);
			return preferenceManager.Value.GetPreference<SignalType>(preferencePath);
		}

		public void SetSignalType(string groupId, string persistenceId, SignalType value) {
			// Enum comparison is by value, so an unchanged signal type skips the SetPreference
			// call.
			if (GetSignalType(groupId, persistenceId) != value) {
				var preferencePath = GetPreferencePath(SignalTypeKey, groupId, persistenceId);
				preferenceManager.Value.SetPreference(preferencePath, value);
			}
		}

		/// <summary>
		/// No comparison happens first, so every reset reaches SetPreference.
		/// </summary>
		public void ResetSignalType(string groupId, string persistenceId) {
			var preferencePath = GetPreferencePath(SignalTypeKey, groupId, persistenceId);
			var newValue = preferenceManager.Value.GetPreferenceDefault<SignalType>(preferencePath);
			preferenceManager.Value.SetPreference(preferencePath, newValue);
		}

		/// <summary>
		/// Only persistenceId is used, as Context, and Instance stays null. groupId has no effect,
		/// so all groups with the same persistenceId share one list.
		/// </summary>
		public IEnumerable<SpeechmappingCurveTypeId> GetSpeechmappingAvailableCurves(string groupId, string persistenceId) {
			var preferencePath = GetPreferencePath(SpeechmappingAvailableCurvesKey, context: persistenceId);
			return preferenceManager.Value.GetPreference<SpeechmappingCurveTypeId[]>(preferencePath);
		}

		public void SetSpeechmappingAvailableCurves(string groupId, string persistenceId, SpeechmappingCurveTypeId[] availableCurves) {
			// object.Equals on arrays compares references. A new array with the same curves as the
			// stored one still counts as different and is written.
			if (!object.Equals(GetSpeechmappingAvailableCurves(groupId, persistenceId), availableCurves)) {
				var preferencePath = GetPreferencePath(SpeechmappingAvailableCurvesKey, context: persistenceId);
				preferenceManager.Value.SetPreference(preferencePath, availableCurves);
			}
		}

		public void ResetSpeechmappingAvailableCurves(string groupId, string persistenceId) {
			var preferencePath = GetPreferencePath(SpeechmappingAvailableCurvesKey, context: persistenceId);
			var newValue = preferenceManager.Value.GetPreferenceDefault<SpeechmappingCurveTypeId[]>(preferencePath);
			preferenceManager.Value.SetPreference(preferencePath, newValue);
		}

		public double[] GetInputLevels(string groupId, string persistenceId) {
			var preferencePath = GetPreferencePath(InputLevelsKey, groupId, persistenceId);
			return preferenceManager.Value.GetPreference<double[]>(preferencePath);
		}

		public void SetInputLevels(string groupId, string persistenceId, double[] value) {
			// object.Equals compares array references, not contents. Passing a freshly built array
			// with identical levels still triggers a write.
			if (!object.Equals(GetInputLevels(groupId, persistenceId), value)) {
				var preferencePath = GetPreferencePath(InputLevelsKey, groupId, persistenceId);
				preferenceManager.Value.SetPreference(preferencePath, value);
			}
		}

		public void ResetInputLevels(string groupId, string persistenceId) {
			var preferencePath = GetPreferencePath(InputLevelsKey, groupId, persistenceId);
			var newValue = preferenceManager.Value.GetPreferenceDefault<double[]>(preferencePath);
			preferenceManager.Value.SetPreference(preferencePath, newValue);
		}

		public double GetFrequency(string groupId, string persistenceId) {
			var preferencePath = GetPreferencePath(FrequencyKey, groupId, persistenceId);
			return preferenceManager.Value.GetPreference<double>(preferencePath);
		}

		public void SetFrequency(string groupId, string persistenceId, double value) {
			// double.Epsilon is the smallest positive double, so almost any difference counts. A
			// stored 1000 and a value of 1000.5 differ by 0.5, which exceeds Epsilon and triggers
			// a write, while equal values give 0 and skip it. If either side is NaN, the
			// difference is NaN, the comparison is false and nothing is written.
			if (System.Math.Abs(GetFrequency(groupId, persistenceId) - value) > double.Epsilon) {
				var preferencePath = GetPreferencePath(FrequencyKey, groupId, persistenceId);
				preferenceManager.Value.SetPreference(preferencePath, value);
			}
		}

		public void ResetFrequency(string groupId, string persistenceId) {
			var preferencePath = GetPreferencePath(FrequencyKey, groupId, persistenceId);
			var newValue = preferenceManager.Value.GetPreferenceDefault<double>(preferencePath);
			preferenceManager.Value.SetPreference(preferencePath, newValue);
		}

		public bool GetShowTarget(string groupId, string persistenceId) {
			// groupId is Instance and there is no Context. persistenceId is ignored here and in
			// the matching setter and reset, so all persisted views in a group share one flag.
			var preferencePath = GetPreferencePath(ShowTargetKey, groupId);
			return preferenceManager.Value.GetPreference<bool>(preferencePath);
		}

		public void SetShowTarget(string groupId, string persistenceId, bool value) {
			if (GetShowTarget(groupId, persistenceId) != value) {
				var preferencePath = GetPreferencePath(ShowTargetKey, groupId);
				preferenceManager.Value.SetPreference(preferencePath, value);
			}
		}

		public void ResetShowTarget(string groupId, string persistenceId) {
			var preferencePath = GetPreferencePath(ShowTargetKey, groupId);
			var newValue = preferenceManager.Value.GetPreferenceDefault<bool>(preferencePath);
			preferenceManager.Value.SetPreference(preferencePath, newValue);
		}
		
		/// <summary>
		/// Element-only path, so both id arguments are ignored and every graph shares one flag. The
		/// result is bool?, so callers must handle null.
		/// </summary>
		public bool? GetShowFeedback(string groupId, string persistenceId) {
			var preferencePath = GetPreferencePath(ShowFeedbackKey);
			return preferenceManager.Value.GetPreference<bool?>(preferencePath);
		}

		public void SetShowFeedback(string groupId, string persistenceId, bool value) {
			// This is a lifted comparison of bool? with bool. A null stored value differs from
			// both true and false, so for example null != false is true and the value is written.
			if (GetShowFeedback(groupId, persistenceId) != value) {
				var preferencePath = GetPreferencePath(ShowFeedbackKey);
				preferenceManager.Value.SetPreference(preferencePath, value);
			}
		}

		public void ResetShowFeedback(string groupId, string persistenceId) {
			var preferencePath = GetPreferencePath(ShowFeedbackKey);
			// The default is requested as bool? and written back as is, null included.
			var newValue = preferenceManager.Value.GetPreferenceDefault<bool?>(preferencePath);
			preferenceManager.Value.SetPreference(preferencePath, newValue);
		}

        /// <summary>
        /// Uses the same element-only path pattern as ShowFeedback, but with a non-nullable bool,
        /// so both id arguments are again ignored.
        /// </summary>
        public bool GetShowPreviousFeedback(string groupId, string persistenceId) {
            var preferencePath = GetPreferencePath(ShowPreviousFeedbackKey);
            return preferenceManager.Value.GetPreference<bool>(preferencePath);
        }

        public void SetShowPreviousFeedback(string groupId, string persistenceId, bool value) {
            if (GetShowPreviousFeedback(groupId, persistenceId) != value) {
                var preferencePath = GetPreferencePath(ShowPreviousFeedbackKey);
                preferenceManager.Value.SetPreference(preferencePath, value);
            }
        }

        public void ResetShowPreviousFeedback(string groupId, string persistenceId) {
            var preferencePath = GetPreferencePath(ShowPreviousFeedbackKey);
            var newValue = preferenceManager.Value.GetPreferenceDefault<bool>(preferencePath);
            preferenceManager.Value.SetPreference(preferencePath, newValue);
        }

		/// <summary>
		/// Uses the groupId Instance and persistenceId Context layout, giving each group and
		/// persistence pair its own curve array.
		/// </summary>
		public AudiologicalCurve[] GetAudiologicalCurves(string groupId, string persistenceId) {
			var preferencePath = GetPreferencePath(AudiologicalCurvesKey, groupId, persistenceId);
			return preferenceManager.Value.GetPreference<AudiologicalCurve[]>(preferencePath);
		}

		public void SetAudiologicalCurves(string groupId, string persistenceId, AudiologicalCurve[] value) {
			// object.Equals compares the array references, so equal content held in a different
			// array instance is written again.
			if (!object.Equals(GetAudiologicalCurves(groupId, persistenceId), value)) {
				var preferencePath = GetPreferencePath(AudiologicalCurvesKey, groupId, persistenceId);
				preferenceManager.Value.SetPreference(preferencePath, value);
			}
		}

		public void ResetAudiologicalCurves(string groupId, string persistenceId) {
			var preferencePath = GetPreferencePath(AudiologicalCurvesKey, groupId, persistenceId);
			var newValue = preferenceManager.Value.GetPreferenceDefault<AudiologicalCurve[]>(preferencePath);
			preferenceManager.Value.SetPreference(preferencePath, newValue);
		}

		/// <summary>
		/// Creates a new PreferencePath on each call, with Category fixed. Instance is assigned
		/// even when null, while Context is set only for a non-null argument, so otherwise
		/// PreferencePath keeps its own initial Context. Example: (FrequencyKey, "g1", "p1") yields
		/// Graph, Frequency, g1, p1, and (ShowFeedbackKey) sets only Category and Element.
		/// </summary>
		private static PreferencePath GetPreferencePath(string element, string instance = null, string context = null) {
			var preferencePath = new PreferencePath { Category = Category, Element = element, Instance = instance };
			if (context != null) {
				preferencePath.Context = context;
			}

			return preferencePath;
		}
	}
}
