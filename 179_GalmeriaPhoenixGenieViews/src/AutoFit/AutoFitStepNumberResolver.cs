/*
 * Maps an AutoFit step to its 1-based position in the step sequence shown to the user. On each
 * call it picks one of three fixed tables from the REM procedure, the preferred measurement method
 * and a feature toggle. On-ear speech mapping is checked first and needs no toggle. Test-box
 * speech mapping additionally needs the test-box toggle. Every other combination falls back to the
 * insertion gain table.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;

namespace Galmeria.Phoenix.GenieViews.AutoFit
{
    [ZENTATRAObsolete]
    [Export(typeof(IAutoFitStepNumberResolver), IsSingleton = true)]
    internal class AutoFitStepNumberResolver : IAutoFitStepNumberResolver
    {
        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureToggle;
        private readonly Lazy<IAutoFitRemProcedureProvider> remProcedureProvider;
        private readonly Lazy<IAutoFitPreferenceManager> preferenceManager;

        /// <summary>
        /// Insertion gain sequence. It is also used for test-box speech mapping when the toggle is
        /// off, so AidedMaximumOutputG80 is step 3 in that case.
        /// </summary>
        private readonly Dictionary<AutoFitStep, int> InsertionGainStepsConfiguration = new Dictionary<AutoFitStep, int>()
        {
            {AutoFitStep.RealEarSoundPressureLevel, 1},
            {AutoFitStep.ModifyFrequencyGain, 2},
            {AutoFitStep.AidedMaximumOutputG80, 3},
            {AutoFitStep.AidedMaximumOutput90, 4}
        };

        /// <summary>
        /// IdentifyUserPreferences comes first here, shifting every insertion gain step down by
        /// one, so AidedMaximumOutputG80 is step 4.
        /// </summary>
        private readonly Dictionary<AutoFitStep, int> OnEarSpeechmappingStepsConfiguration = new Dictionary<AutoFitStep, int>()
        {
            {AutoFitStep.IdentifyUserPreferences, 1},
            {AutoFitStep.RealEarSoundPressureLevel, 2},
            {AutoFitStep.ModifyFrequencyGain, 3},
            {AutoFitStep.AidedMaximumOutputG80, 4},
            {AutoFitStep.AidedMaximumOutput90, 5}
        };

        private readonly Dictionary<AutoFitStep, int> TestBoxSpeechmappingStepsConfiguration = new Dictionary<AutoFitStep, int>()
        {
            {AutoFitStep.IdentifyUserPreferences, 1},
            {AutoFitStep.StimuliSequence, 2},
            {AutoFitStep.AidedMaximumOutputG80, 3},
            {AutoFitStep.AidedMaximumOutput90, 4}
        };

        [ImportingConstructor]
        public AutoFitStepNumberResolver(Lazy<IAutoFitRemProcedureProvider> remProcedureProvider, Lazy<IQueryFeatureTogglesConfiguration> featureToggle, Lazy<IAutoFitPreferenceManager> preferenceManager)
        {
            this.featureToggle = featureToggle;
            this.remProcedureProvider = remProcedureProvider;
            this.preferenceManager = preferenceManager;
        }

        /// <summary>
        /// Uses the dictionary indexer, so a step missing from the current table throws
        /// KeyNotFoundException. For example, StimuliSequence throws in any mode other than test
        /// box.
        /// </summary>
        public int GetStepNumber(AutoFitStep step)
        {
            return GetCurrentConfiguration()[step];
        }

        private Dictionary<AutoFitStep, int> GetCurrentConfiguration()
        {
            // On-ear and test-box conditions cannot both hold because they require different
            // measurement methods, so checking on-ear first only affects which call runs first.
            if (IsOnEar())
            {
                return OnEarSpeechmappingStepsConfiguration;
            }
            if (IsTestBox())
            {
                return TestBoxSpeechmappingStepsConfiguration;
            }
            return InsertionGainStepsConfiguration;
        }

        private bool IsOnEar()
        {
            return remProcedureProvider.Value.GetRemProcedure() == RemProcedure.SpeechMapping
                && preferenceManager.Value.GetMeasurementMethod() == MeasurementMethod.OnEar;
        }

        private bool IsTestBox()
        {
            return featureToggle.Value.IsEnabled(FeatureName.AutoFit_SpeechMapping_TestBoxMeasurement)
                && remProcedureProvider.Value.GetRemProcedure() == RemProcedure.SpeechMapping
                && preferenceManager.Value.GetMeasurementMethod() == MeasurementMethod.TestBox;

        }
    }
}
