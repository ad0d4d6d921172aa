/*
 * Supplies fixed preference locations for AutoFit settings. Each property builds a fresh
 * PreferencePath on every read, so callers never share or mutate a cached instance. Simple flags
 * sit under the AutoFitPreferences category. Per-ear flags come as a Sideable pair whose Left and
 * Right entries differ only in their element suffix. The two graph-selector paths sit under the
 * Graph category, with a Context that keeps the insertion-gain view apart from the speechmapping
 * view.
 */
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    [Export(typeof(IAutoFitCommonPreferencePathProvider), IsSingleton = true)]
    public class AutoFitCommonPreferencePathProvider : IAutoFitCommonPreferencePathProvider
    {
        public PreferencePath MeasurementMethod =>
            new PreferencePath { Category = "AutoFitPreferences", Element = "MeasurementMethod" };

        public PreferencePath IsManualTabSelected =>
            new PreferencePath { Category = "AutoFitPreferences", Element = "IsManualTabSelected" };

        public PreferencePath IsManualMeasurementValid =>
            new PreferencePath { Category = "AutoFitPreferences", Element = "IsManualMeasurmentValid" };

        /// <summary>
        /// Callers pick one ear through Sideable.Value(side), so the Left and Right element names
        /// must stay distinct or both ears would read and write one stored value.
        /// </summary>
        public Sideable<PreferencePath> FinishStepManualMeasurementSelection => new Sideable<PreferencePath>
        {
            Left = new PreferencePath { Category = "AutoFitPreferences", Element = "FinishStepManualMeasurmentSelectionLeft" },
            Right = new PreferencePath { Category = "AutoFitPreferences", Element = "FinishStepManualMeasurmentSelectionRight" }
        };

        public Sideable<PreferencePath> DiscardAutoFitMeasurement => new Sideable<PreferencePath>
        {
            Left = new PreferencePath { Category = "AutoFitPreferences", Element = "DiscardAutoFitMeasurementLeft" },
            Right = new PreferencePath { Category = "AutoFitPreferences", Element = "DiscardAutoFitMeasurementRight" },
        };
        
        public PreferencePath GraphSelectorInsertionGain =>
            new PreferencePath { Category = "Graph", Context = "AutoFit", Element = "InputLevels", Instance = "InputLevels" };

        public PreferencePath GraphSelectorSpeechmapping =>
            new PreferencePath { Category = "Graph", Context = "AutoFitSpeechmapping", Element = "InputLevels", Instance = "InputLevels" };
    }
}
