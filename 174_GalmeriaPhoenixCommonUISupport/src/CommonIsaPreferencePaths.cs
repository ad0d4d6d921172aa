/*
 * Holds shared PreferencePath descriptors for the "InSituAudiometry" category. Each property is
 * built once by its static initializer and returns that same instance on every read.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Galmeria.Phoenix.CommonUI.Preferences;

    public static class CommonIsaPreferencePaths
    {
        public static PreferencePath ArrowKeyConfigPath { get; } = new PreferencePath
            {
                Category = "InSituAudiometry",
                Element = "ArrowKeyConfiguration"
            };

        public static PreferencePath HtlStartLevelPath { get; } = new PreferencePath
        {
            Category = "InSituAudiometry",
            Element = "HTLStartLevel"
        };

        public static PreferencePath AskForConnectPath { get; } = new PreferencePath
        {
            Category = "InSituAudiometry",
            Element = "AskForConnect"
        };

        public static PreferencePath StoreValueModePath { get; } = new PreferencePath
        {
            Category = "InSituAudiometry",
            Element = "StoreValueMode"
        };
    }
}
