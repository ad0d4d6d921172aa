using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.AutoFit
{
    /// <summary>
    /// All AutoFit preference paths are defined here
    /// </summary>
    [Export(typeof(IAutoFitPreferencePathProvider), IsSingleton = true)]
    class AutoFitPreferencePathProvider : AutoFitCommonPreferencePathProvider, IAutoFitPreferencePathProvider
    {
        /// <summary>
        /// AutoFit REM mode (Recd or WF_Recd)
        /// </summary>
        public PreferencePath RemProcedure
        {
            // A new path object is returned on every read; all paths below sit in the
            // MeasurementModules category.
            get { return new PreferencePath { Category = "MeasurementModules", Element = "AutoFitRemProcedure" }; }
        }

        /// <summary>
        /// AutoFit input levels
        /// </summary>
        public PreferencePath InputLevels
        {
            // Holds the input levels that are offered for AutoFit.
            get { return new PreferencePath { Category = "MeasurementModules", Element = "AutoFitInputLevels" }; }
        }

        /// <summary>
        /// Selected softinput level
        /// </summary>
        public PreferencePath SoftInputLevel
        {
            get { return new PreferencePath { Category = "MeasurementModules", Element = "RemSoftInputLevel" }; }
        }         
        
        /// <summary>
        /// Selected loud input level
        /// </summary>
        public PreferencePath LoudInputLevel
        {
            get { return new PreferencePath { Category = "MeasurementModules", Element = "RemLoudInputLevel" }; }
        }

        /// <summary>
        /// Last selected module during the last AutoFit measurement
        /// </summary>
        public PreferencePath SelectedModule
        {
            get { return new PreferencePath { Category = "MeasurementModules", Element = "AutoFitModules" }; }
        }

        /// <summary>
        /// Gets the Max SPL equipment parameter preference path.
        /// </summary>
        /// <value>
        /// The Max SPL equipment parameter preference path.
        /// </value>
        public PreferencePath MaxSPL
        {
            get { return new PreferencePath { Category = "MeasurementModules", Element = "MaxSPL" }; }
        }
        public PreferencePath StartupRem
        {
            // Holds whether REM measurement starts at AutoFit startup.
            get { return new PreferencePath { Category = "MeasurementModules", Element = "AutoFitStartupRem" }; }
        }

        /// <summary>
        /// Holds whether an external REM module starts on its own.
        /// </summary>
        public PreferencePath ExternalRemModuleAutostart => new PreferencePath { Category = "MeasurementModules", Element = "ExternalRemModuleAutostart" };

        /// <summary>
        /// Holds whether the probe guide stays minimized.
        /// </summary>
        public PreferencePath KeepMinimizedProbeGuide => new PreferencePath { Category = "MeasurementModules", Element = "KeepMinimizedProbeGuide" };
    }
}
