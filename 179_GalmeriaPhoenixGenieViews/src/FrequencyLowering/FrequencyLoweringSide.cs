/*
 * Per-ear container for the frequency lowering controls. It builds five trimmer-based UI data
 * items for one side and forwards initialization, event subscription and prescribed values to all
 * of them. Refresh sets IsAvailable from whether that ear has an instrument and reinitializes the
 * items only in that case. The public properties pick specific items out of the array by type or
 * by Id so the view can bind to them. FrequencyLoweringViewModel creates one instance per ear
 * through Factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FrequencyLowering
{
    [Export]
    public class FrequencyLoweringSide : NotifyPropertyChanged
    {
        private readonly StrictSide side;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IConditionCatalog> conditionCatalog;
        /// <summary>
        /// Items are stored in fixed order: enable switch, configuration, weight, retain-source
        /// data, retain-source switch. The lookups below use Single, which throws if no item or
        /// more than one item matches the type or Id.
        /// </summary>
        private readonly TrimmerBasedHierarchicalUIData[] frequencyLowering;


        [ImportingConstructor]
        public FrequencyLoweringSide(StrictSide side,
                                     Lazy<ISelectionSupport> selectionSupport,
                                     Lazy<IConditionCatalog> conditionCatalog,
                                     FrequencyLoweringEnableSwitch.Factory frequencyLoweringEnableSwitchFactory,
                                     ConfigurationData.Factory configurationDataFactory,
                                     WeightData.Factory weightDataFactory,
                                     RetainSourceData.Factory retainSourceDataFactory,
                                     RetainSourceSwitch.Factory retainSourceSwitchFactory)
        {
            this.side = side;
            this.selectionSupport = selectionSupport;
            this.conditionCatalog = conditionCatalog;
            // The side enum's name, e.g. "Left", is exposed for binding.
            Side = side.ToString();

            frequencyLowering = new TrimmerBasedHierarchicalUIData[]
                                {
                                    frequencyLoweringEnableSwitchFactory.Invoke(side),
                                    configurationDataFactory.Invoke(side),
                                    weightDataFactory.Invoke(side),
                                    retainSourceDataFactory.Invoke(side),
                                    retainSourceSwitchFactory.Invoke(side)
                                };
        }

        public void Refresh()
        {
            if (selectionSupport.Value.HasInstrument(side))
            {
                IsAvailable = true;
                // Items are reinitialized only when the ear has an instrument. Without one, the
                // items keep their previous state and only IsAvailable changes.
                frequencyLowering.ForEach(x => x.Initialize());
            }
            else
            {
                IsAvailable = false;
            }

            // This runs on every Refresh, whether or not an instrument is present. A missing
            // condition or a null result falls back to false, and the condition is invoked with a
            // null argument.
            IsBimodalAvailable = conditionCatalog.Value.GetCondition("IsBimodalAvailable")?.Invoke(null) ?? false;
        }

        public void SubscribeToEvents()
        {
            frequencyLowering.ForEach(x => x.SubscribeToEvents());
        }

        public void UnsubscribeFromEvents()
        {
            frequencyLowering.ForEach(x => x.UnsubscribeFromEvents());
        }

        public void SetPrescribedValue(BusinessLogic.TrimmerManager.Trimmer[] prescribedTrimmers)
        {
            // Every item receives the same trimmer array, which FrequencyLoweringViewModel builds
            // from both ears' paths.
            frequencyLowering.ForEach(x => x.SetPrescribedValue(prescribedTrimmers));
        }

        public IEnumerable<String> QueriedPaths
        {
            // Concatenates the items' paths in array order. The sequence is recomputed each time
            // it is enumerated.
            get { return frequencyLowering.SelectMany(x => x.QueriedPaths); }
        }

        public String Side { get; private set; }

        private UICommand frequencyLoweringEnableCommand
        {
            // The constructor adds exactly one item from the enable-switch factory; this lookup
            // throws if there were none or several.
            get { return frequencyLowering.OfType<FrequencyLoweringEnableSwitch>().Single().ToggleCommand; }
        }

        public UICommand FrequencyLoweringEnableCommand
        {
            get { return frequencyLoweringEnableCommand; }
        }

        private HierarchicalUIData configurationData
        {
            // The Id must match exactly one item; the same holds for "Weight" and "RetainSource"
            // below.
            get { return frequencyLowering.Single(x => x.Id == "Configuration"); }
        }

        public HierarchicalUIData ConfigurationData
        {
            get { return configurationData; }
        }

        private HierarchicalUIData weightData
        {
            get { return frequencyLowering.Single(x => x.Id == "Weight"); }
        }

        public HierarchicalUIData WeightData
        {
            get { return weightData; }
        }

        private UICommand retainSourceSwitchCommand
        {
            get
            {
                return frequencyLowering
                    .OfType<RetainSourceSwitch>()
                    .Single().ToggleCommand;
            }
        }

        public UICommand RetainSourceSwitchCommand
        {
            get
            {
                return retainSourceSwitchCommand;
            }
        }

        private HierarchicalUIData retainSourceData
        {
            get { return frequencyLowering.Single(x => x.Id == "RetainSource"); }
        }

        public HierarchicalUIData RetainSourceData
        {
            get { return retainSourceData; }
        }

        /// <summary>
        /// FrequencyLoweringViewModel listens for changes to this property to raise a change of its
        /// own IsEnabled.
        /// </summary>
        public Boolean IsAvailable
        {
            get { return GetBackingValue<Boolean>("IsAvailable"); }
            set { SetBackingValue(value, "IsAvailable"); }
        }

        public Boolean IsBimodalAvailable
        {
            get { return GetBackingValue<Boolean>("IsBimodalAvailable"); }
            set { SetBackingValue(value, "IsBimodalAvailable"); }
        }

        /// <summary>
        /// Side is the only runtime argument; the other constructor parameters are supplied by
        /// composition.
        /// </summary>
        [ImportingFactory]
        public delegate FrequencyLoweringSide Factory(StrictSide side);
    }
}
