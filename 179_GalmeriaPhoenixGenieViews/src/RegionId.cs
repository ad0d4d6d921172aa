namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Class Id's of named Regions.
    /// </summary>
    public static class RegionId
    {
        /// <summary>
        /// Views are put into regions by these names, so a changed value leaves the region empty or
        /// unresolved.
        /// </summary>
        public const string Organizer = "OrganizerRegion";

        /// <summary>
        /// The menu region.
        /// </summary>
        public const string Menu = "MenuRegion";

        /// <summary>
        /// The tool bar region.
        /// </summary>
        public const string ToolBar = "ToolBarRegion";

        /// <summary>
        /// The report region.
        /// </summary>
        public const string Report = "ReportRegion";

        /// <summary>
        /// The preference panel region.
        /// </summary>
        public const string PreferencePanel = "PreferencePanelRegion";

        /// <summary>
        /// The test screen region.
        /// </summary>
        public const string TestScreen = "TestScreenRegion";

        /// <summary>
        /// The overlay region.
        /// </summary>
        public const string Overlay = "OverlayRegion";
    }
}
