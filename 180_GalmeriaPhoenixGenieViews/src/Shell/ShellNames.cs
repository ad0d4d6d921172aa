namespace Galmeria.Phoenix.GenieViews.Shell
{
    /// <summary>
    /// The shell's modal regions, by the names the modules register their views under.
    /// </summary>
    internal static class CommonRegions
    {
        public const string BigModalWindowRegion = "BigModalWindowRegion";

        public const string OverlayModalDialogRegion = "OverlayModalDialogRegion";
    }

    /// <summary>
    /// The organizer steps the shell tells apart, by their state names in the navigation flow.
    /// </summary>
    internal static class NavigationStepNames
    {
        public const string ClientStep = "ClientStep";

        public const string FamilyStep = "FamilyStep";
    }

    /// <summary>
    /// The UI conditions the shell registers, by their catalog names.
    /// </summary>
    internal static class ShellConditions
    {
        public const string CanVerifyAcousticsDuringNavigation = "CanVerifyAcousticsDuringNavigation";
    }

    /// <summary>
    /// The actions the shell's performance sensors are named by.
    /// </summary>
    internal static class PerformanceAction
    {
        public const string EventHandler = "EventHandler";
    }
}
