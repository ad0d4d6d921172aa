namespace Galmeria.Phoenix.GenieViews.InstrumentImage
{
    /// <summary>
    /// The view names InstrumentImageModule registers the instrument pictures under (each name is its own text, as the
    /// callers build them: "InstrumentImageThumbnail" + side + "View", "InstrumentImageFullTransferSettingsSource" + side + "View")
    /// and the region they go into (RegionNames.ReusablePartRegion); no part held them.
    /// </summary>
    public static class XbarRegionNames
    {
        public const string ReusablePartRegion = RegionNames.ReusablePartRegion;
        public const string InstrumentImageLeftView = "InstrumentImageLeftView";
        public const string InstrumentImageRightView = "InstrumentImageRightView";
        public const string InstrumentImageThumbnailLeftView = "InstrumentImageThumbnailLeftView";
        public const string InstrumentImageThumbnailRightView = "InstrumentImageThumbnailRightView";
        public const string InstrumentImageUserInstructionLeftView = "InstrumentImageUserInstructionLeftView";
        public const string InstrumentImageUserInstructionRightView = "InstrumentImageUserInstructionRightView";
        public const string InstrumentImageFullTransferSettingsSourceLeftView = "InstrumentImageFullTransferSettingsSourceLeftView";
        public const string InstrumentImageFullTransferSettingsSourceRightView = "InstrumentImageFullTransferSettingsSourceRightView";
        public const string InstrumentImageFullTransferSettingsTargetLeftView = "InstrumentImageFullTransferSettingsTargetLeftView";
        public const string InstrumentImageFullTransferSettingsTargetRightView = "InstrumentImageFullTransferSettingsTargetRightView";
    }
}
