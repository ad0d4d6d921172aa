/*
 * String constants that name navigation elements. Each value is spelled exactly like its field
 * name. Because the members are const, their values are compiled into the assemblies that use
 * them, so changing a value needs those callers rebuilt. Code that compares these names must match
 * case and spelling exactly.
 */
namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Static class: it holds constants only and cannot be instantiated.
    /// </summary>
    public static class NavigationElements
    {
        /// <summary>
        /// Because the value equals the field name, nameof(NavigationElements.ToolBar) gives the
        /// same string, "ToolBar".
        /// </summary>
        public const string ToolBar = "ToolBar";
        public const string NavigationBar = "NavigationBar";
        public const string Tool = "Tool";
        public const string Overlay = "Overlay";
        public const string ClientManagementCommands = "ClientManagementCommands";
        public const string ClientManagementCommandsVisibility = "ClientManagementCommandsVisibility";
        public const string InstrumentSelectionIndicator = "InstrumentSelectionIndicator";
        public const string FittingToolBarStandardLeftPanel = "FittingToolBarStandardLeftPanel";
        public const string AcousticsView = "AcousticsView";
        public const string AcousticsDropDown = "AcousticsDropDown";
        public const string ApplicationCloseButton = "ApplicationCloseButton";
        public const string DetectConnectButton = "DetectConnectButton";
        public const string UndoRedoButton = "UndoRedoButton";
        public const string SoundPlayer = "SoundPlayer"; // Also known as the program speaker button.
        public const string UnmuteButton = "UnmuteButton";
        public const string MinimizeFeedbackButton = "MinimizeFeedbackButton";
        public const string ProgramSelector = "ProgramSelector"; 
        public const string AutoFitNavigationButtons = "AutoFitNavigationButtons"; // Includes both the Start AutoFit and Skip To VeriFit button.
        public const string VeriFitNavigationButtons = "VeriFitNavigationButtons"; // Includes Finish and Save & Finish buttons.
        public const string Preferences = "Preferences";
    }
}
