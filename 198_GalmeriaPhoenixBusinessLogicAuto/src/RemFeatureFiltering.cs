/*
 * Decides whether a REM feature should be offered, judging either a whole trimmer or a single
 * name/value pair. Only RemBeamFormerPattern is filtered, and FrontMic is the option that rules it
 * out.
 */
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine {
	internal static class RemFeatureFiltering {
		/// <summary>
		/// A beamformer trimmer counts only when its possible values are more than FrontMic alone.
		/// No values, or exactly [FrontMic], give false, while FrontMic plus any other value gives
		/// true. Any other non-null trimmer is available.
		/// </summary>
		internal static bool IsRemFeatureTrimmerAvailable(Trimmer trimmer) {
			if (trimmer == null) {
				return false;
			}
			if (RemFeatures.RemBeamFormerPattern == trimmer.Locator.Name) {
				return trimmer?.PossibleValues != null && trimmer.PossibleValues.Length != 0 && (trimmer.PossibleValues.Length != 1 || trimmer.PossibleValues[0] != RemFeatureFilteringOptions.FrontMic);
			}
			return true;
		}
		/// <summary>
		/// A null name is never available. For the beamformer, a null or FrontMic value is
		/// rejected, and every other pair passes.
		/// </summary>
		public static bool IsRemFeatureItemAvailable(string name, string value) {
			if (name == null) {
				return false;
			}
			if (RemFeatures.RemBeamFormerPattern == name) {
				if (value == null || RemFeatureFilteringOptions.FrontMic == value) {
					return false;
				}
			}
			return true;
		} 
		
	}

	/// <summary>
	/// File-scoped, so these names are visible only inside this file.
	/// </summary>
	file static class RemFeatures {
		public const string RemBeamFormerPattern = "RemBeamFormerPattern";
	}

	file static class RemFeatureFilteringOptions {
		public const string FrontMic = "FrontMic";
	}
}
