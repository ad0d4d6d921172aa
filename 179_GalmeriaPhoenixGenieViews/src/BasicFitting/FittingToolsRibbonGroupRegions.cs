namespace Galmeria.Phoenix.GenieViews.BasicFitting
{
    /// <summary>
    /// Names of the views the fitting tools ribbon group shows and of the region they are shown in
    /// (written from BasicFittingModule, its only caller; the state machine shows "BasicFittingView").
    /// </summary>
    public static class FittingToolsRibbonGroupRegions
    {
        public const string BasicFittingView = "BasicFittingView";
        public const string REMView = "REMView";
        public const string MainRegion = CommonUI.RegionNames.MainRegion;
    }
}
