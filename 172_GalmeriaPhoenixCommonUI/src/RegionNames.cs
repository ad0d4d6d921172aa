namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Names of the shell's regions the modules put their views into (the same names the modules also write out).
    /// </summary>
    public static class RegionNames
    {
        public const string MainRegion = "MainRegion";

        public const string ModalDialogRegion = "ModalDialogRegion";

        public const string PreferencePanelRegion = "PreferencePanelRegion";

        public const string ReusablePartRegion = "ReusablePartRegion";

        public const string ToolBarRegion = "ToolBarRegion";
    }
}
