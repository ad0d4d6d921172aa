/*
 * Groups the four bimodal trimmer UI items for one ear side and presents them as bindable
 * properties. The constructor builds each item through its own factory with the same side and
 * stores them in one array. It then picks out the toggle command and the three value items from
 * that array. Refresh, event subscription, prescribed values and queried paths are forwarded to
 * every item in array order. IsSupported reads IsAvailable, which only Refresh sets, so Refresh
 * must run before IsSupported means anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Bimodal
{
    [Export(typeof(BimodalSideData), IsSingleton = false)]
    public class BimodalSideData : NotifyPropertyChanged
    {
        private readonly StrictSide side;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        /// <summary>
        /// Holds all four items; the order set in the constructor is the order in which Initialize,
        /// subscription and prescribed values reach them.
        /// </summary>
        private readonly TrimmerBasedHierarchicalUIData[] bimodalTrimmers;

        [ImportingConstructor]
        public BimodalSideData(
            StrictSide side,
            Lazy<ICommandCatalog> commandCatalog,
            Lazy<ISelectionSupport> selectionSupport,
            FrequencyCutoffActive.Factory frequencyCutoffActiveFactory,
            FrequencyCutoffThreshold.Factory frequencyCutoffThresholdFactory,
            LowFrequencyEmphasis.Factory lowFrequencyEmphasisFactory,
            OverallLoudness.Factory overallLoudnessFactory)
        {
            this.side = side;
            this.selectionSupport = selectionSupport;
            Side = side.ToString();
            
            // Each factory receives the same side, so every item addresses the same ear's
            // trimmers.
            bimodalTrimmers = new TrimmerBasedHierarchicalUIData[]
            {
                frequencyCutoffActiveFactory(side),
                frequencyCutoffThresholdFactory(side),
                lowFrequencyEmphasisFactory(side),
                overallLoudnessFactory(side)
            };

            // Single throws unless exactly one item is a FrequencyCutoffActive; the array above
            // holds one.
            FrequencyCutoffActiveCommand = bimodalTrimmers.OfType<FrequencyCutoffActive>().Single().ToggleCommand;
            // These lookups depend on each item's Id matching the literal; Single throws when no
            // item or more than one has it, so changing an Id breaks construction.
            FrequencyCutoffThreshold = bimodalTrimmers.Single(x => x.Id == "FrequencyCutoffThreshold");
            LowFrequencyEmphasis = bimodalTrimmers.Single(x => x.Id == "LowFrequencyEmphasis");
            OverallLoudness = bimodalTrimmers.Single(x => x.Id == "OverallLoudness");

            ShowInfoCommand = new UICommand(commandCatalog.Value.GetCommand("Launch_BimodalInfo"))
            {
                Id = "Launch_BimodalInfo",
                GraphicKey = "PdfInfo",
            };
        }

        public void Refresh()
        {
            // Without an instrument on this side the items are not initialized, and IsSupported
            // will report false.
            if (selectionSupport.Value.HasInstrument(side))
            {
                IsAvailable = true;
                bimodalTrimmers.ForEach(x => x.Initialize());
                // OverallLoudness gets an extra Refresh only after every item, itself included,
                // has been initialized.
                OverallLoudness.Refresh();
            }
            else
            {
                IsAvailable = false;
            }
        }

        public void SubscribeToEvents()
        {
            bimodalTrimmers.ForEach(x => x.SubscribeToEvents());
        }

        public void UnsubscribeFromEvents()
        {
            bimodalTrimmers.ForEach(x => x.UnsubscribeFromEvents());
        }

        public void SetPrescribedValue(Trimmer[] prescribedTrimmers)
        {
            bimodalTrimmers.ForEach(x => x.SetPrescribedValue(prescribedTrimmers));
        }

        public IEnumerable<string> QueriedPaths
        {
            get
            {
                // Concatenates every item's paths; the view model gathers these from both sides
                // into one prescribed-trimmer request.
                return bimodalTrimmers.SelectMany(x => x.QueriedPaths);
            }
        }

        public string Side { get; private set; }
        public UICommand FrequencyCutoffActiveCommand { get; }
        public HierarchicalUIData FrequencyCutoffThreshold { get; }
        public HierarchicalUIData LowFrequencyEmphasis { get; }
        public HierarchicalUIData OverallLoudness { get; }
        public UICommand ShowInfoCommand { get; private set; }

        public bool IsAvailable
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public bool IsSupported
        {
            get
            {
                // True only when this side has an instrument and at least one item reports itself
                // available; a connected side whose four items are all unavailable gives false.
                if (IsAvailable)
                {
                    return bimodalTrimmers.Any(x => x.IsAvailable);
                }

                return false;
            }
        }

        /// <summary>
        /// Creates one instance per side; BimodalViewModel requests one for Left and one for Right.
        /// </summary>
        [ImportingFactory]
        public delegate BimodalSideData Factory(StrictSide side);
    }
}
