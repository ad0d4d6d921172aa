/*
 * Works out how many fitting bands the current session's trimmers provide and turns that, together
 * with stored preferences, into resolution commands and catalog conditions. Band counts come from
 * querying the trimmer manager for a full and a reduced trimmer path, built on the first available
 * side and the first program. UseExtendedFittingBands and MaximumNumberOfFittingBands are cached
 * and are cleared by SubscribeToEvents, by UnsubscribeFromEvents and by every
 * InstrumentSettingsRequerySuggestedEvent. Subclasses supply the unit, the trimmer names and the
 * preference paths and values. The view-model base maps the command Ids built here back to
 * preference writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGrids
{
    public abstract class GridsResolutionSelectorFactoryBase<T> : IFittingGridsResolutionSelectorFactory<T>
    {
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly IViewModelSupport viewModelSupport;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IFittingSupport> fittingSupport;
        /// <summary>
        /// Null means not yet computed. The property getters fill these on first read after each
        /// reset.
        /// </summary>
        private bool? useExtendedFittingBands;
        private int? maximumNumberOfFittingBands;

        protected GridsResolutionSelectorFactoryBase(IViewModelSupport viewModelSupport, Lazy<ITrimmerManager> trimmerManager, Lazy<ISelectionSupport> selectionSupport,
            Lazy<IPreferenceManager> preferenceManager, Lazy<IFittingSupport> fittingSupport)
        {
            this.viewModelSupport = viewModelSupport;
            this.trimmerManager = trimmerManager;
            this.selectionSupport = selectionSupport;
            this.preferenceManager = preferenceManager;
            this.fittingSupport = fittingSupport;
        }

        public abstract string Unit { get; }

        public abstract string TrimmerReducedName { get; }

        public abstract string TrimmerFullName { get; }

        public abstract PreferencePath PreferencePath3Bands { get; }
        public abstract int ThreeBandsPreferenceSelected { get; }
        public abstract int MaxBandsPreferenceSelectedInThreePreference { get; }

        public abstract PreferencePath PreferencePathReducedBands { get; }
        public abstract int ReducedBandsPreferenceSelected { get; }
        public abstract int MaxBandsPreferenceSelectedInReducedPreference { get; }

        public void SubscribeToEvents()
        {
            // Clearing first makes a new subscription start from fresh trimmer data rather than
            // values cached under earlier settings.
            ResetCache();
            viewModelSupport.EventAggregator.Value.Subscribe<InstrumentSettingsRequerySuggestedEvent>(OnInstrumentSettingsRequerySuggested);

            // Example: a full trimmer with 24 bands plus a reduced trimmer that has any bands
            // makes only Has24FittingBands true. With no reduced trimmer, all three conditions are
            // false whatever the maximum is.
            viewModelSupport.ConditionCatalog.Value.RegisterCondition("Has18FittingBands", _ => MaximumNumberOfFittingBands == 18 && UseExtendedFittingBands);
            viewModelSupport.ConditionCatalog.Value.RegisterCondition("Has20FittingBands", _ => MaximumNumberOfFittingBands == 20 && UseExtendedFittingBands);
            viewModelSupport.ConditionCatalog.Value.RegisterCondition("Has24FittingBands", _ => MaximumNumberOfFittingBands == 24 && UseExtendedFittingBands);
        }

        public void UnsubscribeFromEvents()
        {
            viewModelSupport.EventAggregator.Value.Unsubscribe<InstrumentSettingsRequerySuggestedEvent>(OnInstrumentSettingsRequerySuggested);

            viewModelSupport.ConditionCatalog.Value.UnregisterCondition("Has18FittingBands");
            viewModelSupport.ConditionCatalog.Value.UnregisterCondition("Has20FittingBands");
            viewModelSupport.ConditionCatalog.Value.UnregisterCondition("Has24FittingBands");
            // Reset after unregistering, so a later subscription cannot read stale counts.
            ResetCache();
        }

        private void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
            ResetCache();
        }

        private void ResetCache()
        {
            useExtendedFittingBands = null;
            maximumNumberOfFittingBands = null;
        }

        /// <summary>
        /// Read from preferences on each access, with no caching, so changes made by the view model
        /// take effect at once.
        /// </summary>
        public bool ShowReducedFittingBands => preferenceManager.Value.GetPreference<int>(PreferencePathReducedBands) == ReducedBandsPreferenceSelected;

        public bool Show3CollapsedFittingBands => preferenceManager.Value.GetPreference<int>(PreferencePath3Bands) == ThreeBandsPreferenceSelected;

        public bool UseExtendedFittingBands
        {
            get
            {
                if (!useExtendedFittingBands.HasValue)
                {
                    // Only the first available side is examined. Both sides are assumed to share
                    // the same band layout.
                    var side = selectionSupport.Value.AvailableSides.First();
                    var trimmerPath = TrimmerPath.Create(SystemPart.Gr1, side, ProgramSlot.Program1, Unit, TrimmerReducedName);
                    var count = GetNumberOfBands(trimmerPath);
                    // Extended bands mean the reduced trimmer exists in the session. When the
                    // query finds nothing, GetNumberOfBands returns 0 and this is false.
                    useExtendedFittingBands = count != 0;
                }
                return useExtendedFittingBands.Value;
            }
        }

        public int MaximumNumberOfFittingBands
        {
            get
            {
                if (!maximumNumberOfFittingBands.HasValue)
                {
                    var side = selectionSupport.Value.AvailableSides.First();
                    var trimmerPath = TrimmerPath.Create(SystemPart.Gr1, side, ProgramSlot.Program1, Unit, TrimmerFullName);
                    maximumNumberOfFittingBands = GetNumberOfBands(trimmerPath);
                }
                return maximumNumberOfFittingBands.Value;
            }
        }

        /// <summary>
        /// This is an iterator, so the band counts and preferences are read when the caller
        /// enumerates the result, not when the method is called. The option set is always
        /// three-band first, then either reduced plus maximum (when a reduced trimmer exists) or
        /// maximum alone.
        /// </summary>
        public IEnumerable<UICommand> GetResolutionCommands(Action onCommandExecute)
        {
            // Queried fresh on every call, bypassing the cached properties.
            var maxNumberBands = GetNumberOfBands(false);
            var reducedNumberBands = GetNumberOfBands(true);
            var has16Trimmer = reducedNumberBands > 0;

            var selectedBandResolution3 = preferenceManager.Value.GetPreference<int>(PreferencePath3Bands);
            var has3Bands = selectedBandResolution3 == ThreeBandsPreferenceSelected;

            // 3Bands
            yield return new UICommand(onCommandExecute)
            {
                LabelKey = "String.Common.FittingGridBand.Bands3",
                Id = "FittingBands.Resolution.3",
                IsChecked = has3Bands,
            };

            // Example: a reduced count of 16 and a full count of 24 give the labels Bands3,
            // Bands16 and Bands24. In this branch the check marks are exclusive as long as each
            // preference holds one of its configured values.
            if (has16Trimmer)
            {
                var selectedBandResolutionReduced = preferenceManager.Value.GetPreference<int>(PreferencePathReducedBands);

                yield return new UICommand(onCommandExecute)
                {
                    LabelKey = $"String.Common.FittingGridBand.Bands{reducedNumberBands}",
                    Id = "FittingBands.Resolution.Reduced",
                    IsChecked = !has3Bands && selectedBandResolutionReduced == ReducedBandsPreferenceSelected,
                };

                yield return new UICommand(onCommandExecute)
                {
                    LabelKey = $"String.Common.FittingGridBand.Bands{maxNumberBands}",
                    Id = "FittingBands.Resolution.Max_24",
                    IsChecked = !has3Bands && selectedBandResolutionReduced == MaxBandsPreferenceSelectedInReducedPreference,
                };
            }
            else
            {
                // Checked whenever the three-band option is not selected, or when the three-band
                // preference equals the subclass's maximum value.
                yield return new UICommand(onCommandExecute)
                {
                    LabelKey = $"String.Common.FittingGridBand.Bands{maxNumberBands}",
                    Id = "FittingBands.Resolution.Max_16",
                    IsChecked = !has3Bands || selectedBandResolution3 == MaxBandsPreferenceSelectedInThreePreference,
                };
            }
        }

        public int GetNumberOfBands(bool reduced)
        {
            var side = selectionSupport.Value.AvailableSides.First();
            var trimmerName = reduced ? TrimmerReducedName : TrimmerFullName;
            var trimmerPath = TrimmerPath.Create(SystemPart.Gr1, side, ProgramSlot.Program1, Unit, trimmerName);

            return GetNumberOfBands(trimmerPath);
        }

        /// <summary>
        /// Returns 0 when no trimmer matches the path. Otherwise the count is the length of the
        /// first entry in the first matrix trimmer's value. For example, a first row of 24 values
        /// yields 24.
        /// </summary>
        private int GetNumberOfBands(string trimmerPath)
        {
            var trimmerPaths = trimmerManager.Value.QueryTrimmerPaths(fittingSupport.Value.SessionId, trimmerPath);
            if (!trimmerPaths.Any())
                return 0;

            var trimmers = trimmerManager.Value.GetMatrixTrimmers(fittingSupport.Value.SessionId, trimmerPaths);
            var trimmer = trimmers.First();
            var bands = trimmer.Value.First();
            var length = bands.Length;

            return length;
        }
    }
}
