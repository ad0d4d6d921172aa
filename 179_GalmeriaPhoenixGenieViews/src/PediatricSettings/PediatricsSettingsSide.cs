/*
 * Holds the pediatric feature settings for one StrictSide, keyed by trimmer name in a dictionary
 * of hierarchical UI data objects. The constructor fills that dictionary from four fixed trimmer
 * parameters and a list processed by unit, and the named properties read fixed entries back for
 * binding. Refresh, event subscription, prescribed-value updates and QueriedPaths all fan out over
 * the dictionary values, but only to entries that are TrimmerBasedHierarchicalUIData or
 * MultipleTrimmersUIData. Refresh also sets IsAvailable from whether an instrument is present on
 * this side.
 */
namespace Galmeria.Phoenix.GenieViews.PediatricSettings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
// using Common;
    using CommonUI;
    using CommonUI.Core;
    using CommonUI.Support;
    using Composition;
// using Configuration.Common.Brand;
// using Core;
// using Patient;
// using PhoenixCommonUI;
// using PhoenixCoreContracts.CustomerSupport;
// using PhoenixResources;

    [Export(typeof(PediatricsSettingsSide), IsSingleton = false)]
    public class PediatricsSettingsSide : NotifyPropertyChanged
    {
        private readonly StrictSide side;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        public const string ResourceKeyPrefix = "String.PediatricSettings.Features";
        /// <summary>
        /// Keys must be unique because entries are added with Add, which throws on a duplicate
        /// name; the named properties index this dictionary with literal keys that must match the
        /// names added in the constructor.
        /// </summary>
        private readonly IDictionary<string, HierarchicalUIData> trimmers;

        /// <summary>
        /// This parameter and the next three are created through their own dedicated factories in
        /// the constructor; their scope flag and unit are not consulted there.
        /// </summary>
        private readonly TrimmerParameter directionalityTrimmerParameter = new TrimmerParameter(
            "BeamFormerPattern",
            true,
            TrimmerParameter.TrimmerUnit.NoiseSuppression);

        private readonly TrimmerParameter noiseReductionTransitionTrimmerParameter = new TrimmerParameter(
            "BeamFormerAndNoiseReductionTransitionPFM",
            true,
            TrimmerParameter.TrimmerUnit.NoiseSuppression);

        private readonly TrimmerParameter noiseReductionAttenuationInSimpleTrimmerParameter = new TrimmerParameter(
                    "NoiseReductionAttenuationInSimplePFM",
            true,
                    TrimmerParameter.TrimmerUnit.NoiseSuppression);
        private readonly TrimmerParameter noiseReductionAttenuationInComplexTrimmerParameter = new TrimmerParameter(
                    "NoiseReductionAttenuationInComplexPFM",
            true,
                    TrimmerParameter.TrimmerUnit.NoiseSuppression);

        /// <summary>
        /// Only entries whose unit has a case in the constructor's switch are created:
        /// NoiseSuppression and BinauralProcessing entries are added, while VolumeControlOnOff, a
        /// LocalControl unit, gets no dictionary entry.
        /// </summary>
        private readonly List<TrimmerParameter> trimmerParameters = new List<TrimmerParameter>
        {
            new TrimmerParameter(
                "NoiseManagement",
                true,
                TrimmerParameter.TrimmerUnit.NoiseSuppression),
            new TrimmerParameter(
                "BinauralNoiseManagement",
                true,
                TrimmerParameter.TrimmerUnit.BinauralProcessing),
            new TrimmerParameter(
                "VolumeControlOnOff",
                true,
                TrimmerParameter.TrimmerUnit.LocalControl)
        };

        [ImportingConstructor]
        public PediatricsSettingsSide(
            StrictSide side,
            Lazy<ISelectionSupport> selectionSupport,
            PediatricDirectionalitySettingData.Factory pediatricDirectionalitySettingDataFactory,
            PediatricNoiseReductionSettingsData.Factory pediatricNoiseReductionSettingsDataFactory,
            PediatricNoiseReductionAttenuationSettingsData.Factory pediatricNoiseReductionAttenuationSettingsDataFactory,
            PediatricNoiseReductionTransitionSettingsData.Factory pediatricNoiseReductionTransitionSettingsDataFactory,
            PediatricBinauralNoiseManagement.Factory pediatricBinauralNoiseManagementFactory)
        {
            this.side = side;
            this.selectionSupport = selectionSupport;

            Side = side.ToString();
            this.trimmers = new Dictionary<string, HierarchicalUIData>();

            // Directionality and transition settings receive this side, whereas the two
            // attenuation entries below receive null as their side argument.
            this.trimmers.Add(directionalityTrimmerParameter.TrimmerName, pediatricDirectionalitySettingDataFactory(directionalityTrimmerParameter.TrimmerName, side));

            this.trimmers.Add(noiseReductionTransitionTrimmerParameter.TrimmerName, pediatricNoiseReductionTransitionSettingsDataFactory(noiseReductionTransitionTrimmerParameter.TrimmerName, side));

            this.trimmers.Add(noiseReductionAttenuationInSimpleTrimmerParameter.TrimmerName, pediatricNoiseReductionAttenuationSettingsDataFactory(noiseReductionAttenuationInSimpleTrimmerParameter.TrimmerName, null));

            this.trimmers.Add(noiseReductionAttenuationInComplexTrimmerParameter.TrimmerName, pediatricNoiseReductionAttenuationSettingsDataFactory(noiseReductionAttenuationInComplexTrimmerParameter.TrimmerName, null));

            foreach (TrimmerParameter trimmerParameter in this.trimmerParameters)
            {
                switch (trimmerParameter.Unit)
                {
                    case TrimmerParameter.TrimmerUnit.NoiseSuppression:
                        {
                            // The cast gives both branches the nullable type; NoiseManagement has
                            // IsScopeWholeSystem true, so its settings get null rather than the
                            // side.
                            var appliesTo = trimmerParameter.IsScopeWholeSystem ? null : (StrictSide?)side;
                            this.trimmers.Add(trimmerParameter.TrimmerName, pediatricNoiseReductionSettingsDataFactory(trimmerParameter.TrimmerName, appliesTo));
                            break;
                        }
                    case TrimmerParameter.TrimmerUnit.BinauralProcessing:
                        this.trimmers.Add(trimmerParameter.TrimmerName, pediatricBinauralNoiseManagementFactory(trimmerParameter.TrimmerName));
                        break;
                }
            }
        }

        public void Refresh()
        {
            if (this.selectionSupport.Value.HasInstrument(this.side))
            {
                this.IsAvailable = true;
                // Initialization happens only when an instrument exists on this side; otherwise
                // only IsAvailable changes and the entries keep their previous state.
                this.trimmers.Values.OfType<TrimmerBasedHierarchicalUIData>().ForEach(x => x.Initialize());
                this.trimmers.Values.OfType<MultipleTrimmersUIData>().ForEach(x => x.Initialize());
            }
            else
            {
                this.IsAvailable = false;
            }
        }

        /// <summary>
        /// Subscription and unsubscription cover the same entries in the same order, trimmer-based
        /// ones first, so calls should be paired to avoid lingering handlers.
        /// </summary>
        public void SubscribeToEvents()
        {
            this.trimmers.Values.OfType<TrimmerBasedHierarchicalUIData>().ForEach(x => x.SubscribeToEvents());
            this.trimmers.Values.OfType<MultipleTrimmersUIData>().ForEach(x => x.SubscribeToEvents());
        }

        public void UnsubscribeFromEvents()
        {
            this.trimmers.Values.OfType<TrimmerBasedHierarchicalUIData>().ForEach(x => x.UnsubscribeFromEvents());
            this.trimmers.Values.OfType<MultipleTrimmersUIData>().ForEach(x => x.UnsubscribeFromEvents());
        }

        /// <summary>
        /// Passes the whole prescribed trimmer array to every entry, so each entry looks up the
        /// trimmers it needs itself.
        /// </summary>
        public void SetPrescribedValue(BusinessLogic.TrimmerManager.Trimmer[] prescribedTrimmers)
        {
            this.trimmers.Values.OfType<TrimmerBasedHierarchicalUIData>().ForEach(x => x.SetPrescribedValue(prescribedTrimmers));
            this.trimmers.Values.OfType<MultipleTrimmersUIData>().ForEach(x => x.SetPrescribedValue(prescribedTrimmers));
        }

        /// <summary>
        /// Same fan-out as SetPrescribedValue, but each entry resets to the prescribed value
        /// instead of only recording it.
        /// </summary>
        public void ResetToPrescribedValues(BusinessLogic.TrimmerManager.Trimmer[] prescribedTrimmers)
        {
            this.trimmers.Values.OfType<TrimmerBasedHierarchicalUIData>().ForEach(x => x.ResetToPrescribedValue(prescribedTrimmers));
            this.trimmers.Values.OfType<MultipleTrimmersUIData>().ForEach(x => x.ResetToPrescribedValue(prescribedTrimmers));
        }
        /// <summary>
        /// Covers all six dictionary entries through their named properties, so a missing key here
        /// throws KeyNotFoundException.
        /// </summary>
        public void DisableControls()
        {
            (new HierarchicalUIData[] { this.NoiseManagement, this.NoiseManagementSimple, this.NoiseManagementComplex, this.OpenSoundTransition, this.BinauralNoiseManagement, this.DirectionalityOpenSoundNavigator })
                .ForEach(t => t.IsEnabled = false);
        }
        /// <summary>
        /// Evaluated lazily on each enumeration, concatenating trimmer-based paths before
        /// multiple-trimmer paths.
        /// </summary>
        public IEnumerable<string> QueriedPaths => this.trimmers.Values.OfType<TrimmerBasedHierarchicalUIData>().SelectMany(x => x.QueriedPaths).Concat(
                this.trimmers.Values.OfType<MultipleTrimmersUIData>()
                    .SelectMany(multipleTrimmers => multipleTrimmers.QueriedPaths));

        /// <summary>
        /// Text form of the side passed to the constructor, set once.
        /// </summary>
        public string Side { get; private set; }

        /// <summary>
        /// Each property reads a fixed dictionary key; renaming a trimmer parameter without
        /// updating these literals breaks the lookup.
        /// </summary>
        public HierarchicalUIData NoiseManagement => this.trimmers["NoiseManagement"];
        public HierarchicalUIData NoiseManagementSimple => this.trimmers["NoiseReductionAttenuationInSimplePFM"];
        public HierarchicalUIData NoiseManagementComplex => this.trimmers["NoiseReductionAttenuationInComplexPFM"];
        public HierarchicalUIData OpenSoundTransition => this.trimmers["BeamFormerAndNoiseReductionTransitionPFM"];
        public HierarchicalUIData BinauralNoiseManagement => this.trimmers["BinauralNoiseManagement"];
        public HierarchicalUIData DirectionalityOpenSoundNavigator => this.trimmers["BeamFormerPattern"];

        /// <summary>
        /// Raises change notification through the backing store so bindings react when Refresh
        /// changes availability.
        /// </summary>
        public bool IsAvailable
        {
            get => this.GetBackingValue<bool>();
            set => this.SetBackingValue(value);
        }

        /// <summary>
        /// Lets callers create one instance per side, with the remaining constructor dependencies
        /// supplied by composition.
        /// </summary>
        [ImportingFactory]
        public delegate PediatricsSettingsSide Factory(StrictSide side);
    }
}
