/*
 * Supplies the preference paths shared by AutoFit configurations: measurement method, manual tab
 * selection and validity, and the graph selectors for insertion gain and speech mapping.
 */
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public interface IAutoFitCommonPreferencePathProvider
    {
        PreferencePath MeasurementMethod { get; }
        PreferencePath IsManualTabSelected { get; }
        PreferencePath IsManualMeasurementValid { get; }
        /// <summary>
        /// Sideable holds one path per ear, as the two per-side finish and discard settings need.
        /// </summary>
        Sideable<PreferencePath> FinishStepManualMeasurementSelection { get; }
        Sideable<PreferencePath> DiscardAutoFitMeasurement { get; }
        PreferencePath GraphSelectorInsertionGain { get; }
        PreferencePath GraphSelectorSpeechmapping { get; }
    }
}
