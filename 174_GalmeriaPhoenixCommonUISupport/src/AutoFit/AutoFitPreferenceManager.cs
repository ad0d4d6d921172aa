/*
 * Gives typed get/set access to the AutoFit preferences. Each method looks up a PreferencePath on
 * the injected path provider and passes it, with the value type, to the shared preference manager,
 * which does the actual storage. Most pairs are straight pass-throughs, but GetInputLevels turns
 * the stored selection into the actual soft, medium and loud levels. Per-ear settings pick their
 * path through Sideable.Value(side). The graph-selector setter asks the REM procedure provider
 * which procedure is active, and that provider reads it back through this same class, so the two
 * singletons depend on each other.
 */
using System;
using System.Linq;
using System.Collections.Generic;
 
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    [Export(typeof(IAutoFitPreferenceManager), IsSingleton = true)]
    internal class AutoFitPreferenceManager : IAutoFitPreferenceManager
    {
        /// <summary>
        /// Backing store for every value here; this class keeps no copy of its own, so each Get
        /// reflects the latest Set through the same path.
        /// </summary>
        private readonly IPreferenceManager preferenceManager;
        private readonly IAutoFitPreferencePathProvider autoFitPreferencePathProvider;
        private readonly IAutoFitRemProcedureProvider autoFitRemProcedureProvider;

        [ImportingConstructor]
        public AutoFitPreferenceManager(IPreferenceManager preferenceManager, IAutoFitPreferencePathProvider autoFitPreferencePathProvider, IAutoFitRemProcedureProvider autoFitRemProcedureProvider)
        {
            this.preferenceManager = preferenceManager;
            this.autoFitPreferencePathProvider = autoFitPreferencePathProvider;
            this.autoFitRemProcedureProvider = autoFitRemProcedureProvider;
        }

        public RemProcedure GetRemProcedure()
        {
            return preferenceManager.GetPreference<RemProcedure>(autoFitPreferencePathProvider.RemProcedure);
        }

        public void SetRemProcedure(RemProcedure newValue)
        {
            preferenceManager.SetPreference(autoFitPreferencePathProvider.RemProcedure, newValue);
        }

        public MeasurementMethod GetMeasurementMethod()
        {
            return preferenceManager.GetPreference<MeasurementMethod>(autoFitPreferencePathProvider.MeasurementMethod);
        }

        public void SetMeasurementMethod(MeasurementMethod newValue)
        {
            preferenceManager.SetPreference(autoFitPreferencePathProvider.MeasurementMethod, newValue);
        }

        public string GetModuleName()
        {
            return preferenceManager.GetPreference<string>(autoFitPreferencePathProvider.SelectedModule);
        }

        public void SetModuleName(string newValue)
        {
            preferenceManager.SetPreference<string>(autoFitPreferencePathProvider.SelectedModule, newValue);
        }

        public StartupRem GetStartupRem()
        {
            return preferenceManager.GetPreference<StartupRem>(autoFitPreferencePathProvider.StartupRem);
        }

        public bool GetExternalRemModuleAutostart()
        {
            return preferenceManager.GetPreference<bool>(autoFitPreferencePathProvider.ExternalRemModuleAutostart);
        }

        public void SetStartupRem(StartupRem newValue)
        {
            preferenceManager.SetPreference(autoFitPreferencePathProvider.StartupRem, newValue);
        }

        /// <summary>
        /// Reads the stored level selection only as flags for 50 and 80 and rebuilds the list from
        /// the separate soft and loud settings, with 65 always in the middle. Example: stored {50,
        /// 80} with soft 55 and loud 85 gives {55, 65, 85}; stored {80} gives {65, loud}; stored {}
        /// gives {65}. The result is always in soft, 65, loud order, whatever order was stored.
        /// </summary>
        public int[] GetInputLevels()
        {
            var preference = preferenceManager.GetPreference<int[]>(autoFitPreferencePathProvider.InputLevels);
            var result = new List<int>();

            // If the stored array is null, Enumerable.Contains throws ArgumentNullException here.
            if (preference.Contains(50))
            {
                result.Add(GetSoftInputLevel());
            }

            // 65 is added unconditionally, so a stored selection without 65 still yields it.
            result.Add(65);

            if (preference.Contains(80))
            {
                result.Add(GetLoudInputLevel());
            }

            return result.ToArray();
        }

        /// <summary>
        /// Stores the array as given, with no mapping. GetInputLevels later looks only for 50 and
        /// 80 in it, so the actual soft and loud values must be written through their own setters.
        /// </summary>
        public void SetInputLevels(int[] newValue)
        {
            preferenceManager.SetPreference(autoFitPreferencePathProvider.InputLevels, newValue);
        }

        public int GetSoftInputLevel()
        {
            return preferenceManager.GetPreference<int>(autoFitPreferencePathProvider.SoftInputLevel);
        }

        public void SetSoftInputLevel(int newValue)
        {
            preferenceManager.SetPreference(autoFitPreferencePathProvider.SoftInputLevel, newValue);
        }

        public int GetLoudInputLevel()
        {
            return preferenceManager.GetPreference<int>(autoFitPreferencePathProvider.LoudInputLevel);
        }

        public void SetLoudInputLevel(int newValue)
        {
            preferenceManager.SetPreference(autoFitPreferencePathProvider.LoudInputLevel, newValue);
        }

        public int GetMaxSPL()
        {
            return preferenceManager.GetPreference<int>(autoFitPreferencePathProvider.MaxSPL);
        }

        public void SetMaxSPL(int newValue)
        {
            preferenceManager.SetPreference(autoFitPreferencePathProvider.MaxSPL, newValue);
        }

        public bool IsManualTabSelected()
        {
            return preferenceManager.GetPreference<bool>(autoFitPreferencePathProvider.IsManualTabSelected);
        }

        public void SetIsManualTabSelected(bool newValue)
        {
            preferenceManager.SetPreference(autoFitPreferencePathProvider.IsManualTabSelected, newValue);
        }

        public bool IsManualMeasurementValid()
        {
            return preferenceManager.GetPreference<bool>(autoFitPreferencePathProvider.IsManualMeasurementValid);
        }

        public void SetIsManualMeasurementValid(bool newValue)
        {
            preferenceManager.SetPreference(autoFitPreferencePathProvider.IsManualMeasurementValid, newValue);
        }

        /// <summary>
        /// side chooses the Left or Right path of the Sideable pair, so each ear keeps its own
        /// flag.
        /// </summary>
        public bool GetFinishStepManualMeasurementSelection(StrictSide side)
        {
            return preferenceManager.GetPreference<bool>(autoFitPreferencePathProvider.FinishStepManualMeasurementSelection.Value(side));
        }

        public void SetFinishStepManualMeasurementSelection(StrictSide side, bool newValue)
        {
            preferenceManager.SetPreference(autoFitPreferencePathProvider.FinishStepManualMeasurementSelection.Value(side), newValue);
        }

        public bool GetDiscardAutoFitMeasurement(StrictSide side)
        {
            return preferenceManager.GetPreference<bool>(autoFitPreferencePathProvider.DiscardAutoFitMeasurement.Value(side));
        }

        public void SetDiscardAutoFitMeasurement(StrictSide side, bool newValue)
        {
            preferenceManager.SetPreference(autoFitPreferencePathProvider.DiscardAutoFitMeasurement.Value(side), newValue);
        }

        /// <summary>
        /// Generic over the value type, so any selector state can be stored. The target path
        /// depends on the REM procedure active at the moment of the call, not on when the values
        /// were produced.
        /// </summary>
        public void SetGraphSelectorInputLevels<T>(T values)
        {
            // Only InsertionGain goes to the insertion-gain graph path; every other RemProcedure
            // value falls through to the speechmapping path.
            if (autoFitRemProcedureProvider.GetRemProcedure() == RemProcedure.InsertionGain)
            {
                preferenceManager.SetPreference(autoFitPreferencePathProvider.GraphSelectorInsertionGain, values);
            }
            else
            {
                preferenceManager.SetPreference(autoFitPreferencePathProvider.GraphSelectorSpeechmapping, values);
            }
        }

        public bool GetKeepMinimizedProbeGuide()
        {
            return preferenceManager.GetPreference<bool>(autoFitPreferencePathProvider.KeepMinimizedProbeGuide);
        }

        public void SetKeepMinimizedProbeGuide(bool value)
        {
            preferenceManager.SetPreference(autoFitPreferencePathProvider.KeepMinimizedProbeGuide, value);
        }
    }
}
