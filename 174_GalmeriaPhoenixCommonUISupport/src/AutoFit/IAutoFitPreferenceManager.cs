/*
 * Reads and writes AutoFit preferences through typed getter and setter pairs, covering REM
 * procedure, measurement method, module name, startup behaviour, input levels, soft and loud
 * levels, maximum SPL, manual tab state and probe guide minimizing.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public interface IAutoFitPreferenceManager
    {
        RemProcedure GetRemProcedure();
        void SetRemProcedure(RemProcedure newValue);

        MeasurementMethod GetMeasurementMethod();
        void SetMeasurementMethod(MeasurementMethod newValue);

        string GetModuleName();
        void SetModuleName(string newValue);

        StartupRem GetStartupRem();
        /// <summary>
        /// The external REM module autostart value can only be read here, because no setter is
        /// declared for it.
        /// </summary>
        bool GetExternalRemModuleAutostart();
        void SetStartupRem(StartupRem newValue);

        int[] GetInputLevels();
        void SetInputLevels(int[] newValue);

        int GetSoftInputLevel();
        void SetSoftInputLevel(int newValue);

        int GetLoudInputLevel();
        void SetLoudInputLevel(int newValue);

        int GetMaxSPL();
        void SetMaxSPL(int newValue);

        bool IsManualTabSelected();
        void SetIsManualTabSelected(bool newValue);

        bool IsManualMeasurementValid();
        void SetIsManualMeasurementValid(bool newValue);

        /// <summary>
        /// These two pairs store one value per ear, chosen by a StrictSide, unlike the
        /// single-valued preferences above.
        /// </summary>
        bool GetFinishStepManualMeasurementSelection(StrictSide side);
        void SetFinishStepManualMeasurementSelection(StrictSide side, bool newValue);

        bool GetDiscardAutoFitMeasurement(StrictSide side);
        void SetDiscardAutoFitMeasurement(StrictSide side, bool newValue);

        /// <summary>
        /// A write-only generic setter, so the caller decides the type of the graph selector input
        /// levels.
        /// </summary>
        void SetGraphSelectorInputLevels<T>(T values);

        bool GetKeepMinimizedProbeGuide();
        void SetKeepMinimizedProbeGuide(bool value);
    }
}
