/*
 * Exposes one preference path, category InstrumentSelection and element DefaultFamily, created
 * once and returned as the same instance on every access.
 */
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public static class InstrumentSelectionPreferencePaths
    {
        public static PreferencePath DefaultFamilyPath { get; } = new PreferencePath
        {
            Category = "InstrumentSelection",
            Element = "DefaultFamily"
        };
    }
}
