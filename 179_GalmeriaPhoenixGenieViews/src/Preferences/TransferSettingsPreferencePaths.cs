using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    /// <summary>
    /// Preferences related to Transfer Settings.
    /// </summary>
    public static class TransferSettingsPreferencePaths
    {
        /// <summary>
        /// Category
        /// </summary>
        public const string CategoryName = "TransferSettings";

        /// <summary>
        /// Element name for SuppressIntroduction
        /// </summary>
        public const string SuppressIntroductionElementName = "SuppressIntroduction";

        /// <summary>
        /// Gets the SuppressIntroduction preference path.
        /// </summary>
        /// <value>
        /// The SuppressIntroduction preference path.
        /// </value>
        public static PreferencePath SuppressIntroductionPath => new PreferencePath { Category = CategoryName, Element = SuppressIntroductionElementName };
    }
}
