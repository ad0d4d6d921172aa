/*
 * Adds the paths for REM procedure, input levels, soft and loud levels, selected module, maximum
 * SPL, startup, external autostart and probe guide minimizing to the shared AutoFit preference
 * paths.
 */
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public interface IAutoFitPreferencePathProvider : IAutoFitCommonPreferencePathProvider
    {
        PreferencePath RemProcedure { get; }
        PreferencePath InputLevels { get; }
        PreferencePath SoftInputLevel { get; }
        PreferencePath LoudInputLevel { get; }
        PreferencePath SelectedModule { get; }
        PreferencePath MaxSPL { get; }
        PreferencePath StartupRem { get; }
        PreferencePath ExternalRemModuleAutostart { get; }
        PreferencePath KeepMinimizedProbeGuide { get; }
    }
}
