using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.GenieViews {
    /// <summary>
    ///     Preference paths for graphs.
    /// </summary>
    public static class GraphPreferencePaths {
        /// <summary>
        /// Gets the display curve points path.
        /// </summary>
        /// <value>
        /// The display curve points path.
        /// </value>
        public static PreferencePath DisplayCurvePointsPath { get; } = new PreferencePath {
            Category = "Graph",
            Element = "DisplayCurvePoints"
        };

        /// <summary>
        /// Gets the audiogram scale lines path.
        /// </summary>
        /// <value>
        /// The audiogram scale lines path.
        /// </value>
        public static PreferencePath AudiogramScaleLinesPath { get; } = new PreferencePath {
            Category = "Graph",
            Element = "ScaleLines",
            Instance = "Audiogram"
        };

        /// <summary>
        /// Gets the technical scale lines path.
        /// </summary>
        /// <value>
        /// The technical scale lines path.
        /// </value>
        public static PreferencePath TechnicalScaleLinesPath { get; } = new PreferencePath {
            Category = "Graph",
            Element = "ScaleLines",
            Instance = "Technical"
        };

        /// <summary>
		/// Gets the incidence angle path.
		/// </summary>
		/// <value>
		/// The incidence angle path.
		/// </value>
		public static PreferencePath IncidenceAnglePath { get; } = new PreferencePath {
            Category = "Graph",
            Element = "IncidenceAngle"
        };

        /// <summary>
        /// Gets the broadband resolution path.
        /// </summary>
        /// <value>
        /// The broadband resolution path.
        /// </value>
        public static PreferencePath BroadbandResolutionPath { get; } = new PreferencePath {
            Category = "Graph",
            Element = "BroadbandResolution"
        };

        /// <summary>
        /// Gets the path used to store if classic feedback-limits should be shown on the audiogram.
        /// </summary>
        public static PreferencePath ShowClassicFeedbackLimits { get; } = new PreferencePath {
            Category = "Graph",
            Element = "ShowClassicFeedbackLimits"
        };

        /// <summary>
        /// Gets the path used to store the selected audiogram format.
        /// </summary>
        public static PreferencePath AudiogramFormatPreferencePath { get; } = new PreferencePath {
            Category = "Graph",
            Element = "AudiogramFormat"
        };

        /// <summary>
        /// Gets the path used to store ISO graph view format.
        /// </summary>
        /// <value>
        /// The iso graph view format path.
        /// </value>
        public static PreferencePath IsoGraphViewFormatPath { get; } = new PreferencePath
        {
            Category = "Graph",
            Element = "IsoGraphView"
        };
    }
}
