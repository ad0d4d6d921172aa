/*
 * Builds a feature comparison grid in which the columns are product subfamilies, the rows are
 * configured feature groups with one sub-row per feature, and the cells show each subfamily's
 * feature values. Initialize loads two configuration documents and then fills the column headers,
 * the row headers and the cells, in that order. Cell creation reads both header collections, so it
 * must run after them. When an instrument is activated while the view is active, the columns and
 * cells are rebuilt and the rows are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Prism;

namespace Galmeria.Phoenix.GenieViews.FamilyFeaturesOverview {
    [Export(typeof(FamilyFeaturesOverviewViewModel)) ]    
    public class FamilyFeaturesOverviewViewModel : PhoenixViewModelBase, IActiveAware {
        /// <summary>
        /// Starts with a no-op handler, so raising the event works even when no one has subscribed.
        /// </summary>
        public event EventHandler IsActiveChanged = (a, b) => { };

        private bool isActive;

        private FamilyFeatureGroups featureGroups;

        private FamilyFeaturesMapping featuresMapping;

        [ImportingConstructor()]
        public FamilyFeaturesOverviewViewModel(
            Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
            Lazy<IConfigurationManagerSupport> configurationManagerSupport, IViewModelSupport viewModelSupport,
            Lazy<ISortingService> sortingService)
            : base(viewModelSupport) {
            this.instrumentSelectionSupport = instrumentSelectionSupport;
            this.sortingService = sortingService;
            this.configurationManagerSupport = configurationManagerSupport;
            this.ColumnHeaders = new UICollection<HeaderViewModel>();
            this.RowHeaders = new UICollection<HeaderViewModel>();
            this.Items = new UICollection<CellViewModel>();
        }

        public override void Initialize() {
            base.Initialize();

            // Both documents must be loaded before the build steps below, which read
            // featureGroups.Groups and featuresMapping.ProductModels.
            this.featureGroups =
                this.configurationManagerSupport.Value.LoadConfigurationDocument<FamilyFeatureGroups>(
                    "FamilyFeatureGroups", "CommonUI");
            this.featuresMapping =
                this.configurationManagerSupport.Value.LoadConfigurationDocument<FamilyFeaturesMapping>(
                    "FamilyFeaturesMapping", "CommonUI");

            // CreateItems walks RowHeaders and ColumnHeaders, so both must be filled first.
            this.CreateColumnHeaders();
            this.CreateRowHeaders();
            this.CreateItems();
        }

        protected override void AddCommands() {
            base.AddCommands();

            this.BackCommand = new UICommand(this.ExecuteBackCommand)
                               {
                                   LabelKey = "String.FamilyFeaturesOverview.Command.Back.Label",
                                   Id = "Back"
                               };
        }

        protected override void SubscribeToEvents() {
            base.SubscribeToEvents();

            this.SubscribeToEvent<InstrumentActivationEvent>(this.OnInstrumentActivation, EventThread.MainThread);
        }

        protected override void UnsubscribeFromEvents() {
            base.UnsubscribeFromEvents();

            this.UnsubscribeFromEvent<InstrumentActivationEvent>(this.OnInstrumentActivation);
        }

        private IEnumerable<UIDataItem> GetSortedColumnHeaderItems() {
            List<UIDataItem> subFamilies = new List<UIDataItem>();

            // Families whose SubFamilies is null or empty add no columns. Each subfamily's name
            // becomes the column Id, which CreateItems later matches against the mapping's model
            // Ids.
            foreach (BusinessLogic.InstrumentSelectionManager.ProductFamily family in this.instrumentSelectionSupport.Value.GetFamilies().Where(productFamily => productFamily.SubFamilies != null && productFamily.SubFamilies.Length > 0)) {
                subFamilies.AddRange(family.SubFamilies.Select(subFamily => new UIDataItem { Id = subFamily.Name, LabelKey = "String." + subFamily.Name }).ToList());
            }

            // The first delegate gives the sort key (Id) and the second gives the display label.
            return this.sortingService.Value.Sort("Instrument.Families", subFamilies, item => item.Id, item => item.Label, true);
        }

        /// <summary>
        /// Runs the command registered as "CloseFeaturesOverview". If the lookup returns null,
        /// nothing happens.
        /// </summary>
        private void ExecuteBackCommand() {
            ((ICommand)this.GetCommand("CloseFeaturesOverview"))?.Execute(null);
        }
        
        private void CreateColumnHeaders() {
            var items = this.GetSortedColumnHeaderItems();

            this.ColumnHeaders.Reset(items.Select(item => new HeaderViewModel { Value = item }));
        }

        private void CreateRowHeaders() {
            List<HeaderViewModel> headers = new List<HeaderViewModel>();

            // Each group becomes an expandable header labelled "String.Family.FeatureGroup." plus
            // its Id. It gets one sub-header per feature key, labelled "String.Family.Feature."
            // plus the key.
            foreach (FamilyFeatureGroup featureGroup in this.featureGroups.Groups) {
                HeaderViewModel header =
                    new HeaderViewModel { Value = new UIDataItem { Id = featureGroup.Id, LabelKey = "String.Family.FeatureGroup." + featureGroup.Id }, IsExpandable = true };

                header.SubHeaders.AddRange(featureGroup.FeatureKeys
                    .Select(key => new HeaderViewModel { Value = new UIDataItem { Id = key, LabelKey = "String.Family.Feature." + key } }).ToArray());

                headers.Add(header);
            }

            this.RowHeaders.Reset(headers);
        }

        private void CreateItems() {
            List<CellViewModel> items = new List<CellViewModel>();

            foreach (HeaderViewModel row in this.RowHeaders) {
                // Declared inside the loop, so it counts features within the current group only
                // and restarts at 0 for each group.
                int rowId = 0;

                // The group's position in RowHeaders, which is 0 for the first group.
                row.RowId = this.RowHeaders.IndexOf(row);

                foreach (HeaderViewModel rowItem in row.SubHeaders) {
                    // The leading cell takes the feature's zero-based index within its group. Its
                    // Value is -1 throughout the first group and equals that index otherwise: for
                    // the third feature, Value is -1 in group 0 and 2 in group 1. Because rowId is
                    // incremented right after, its subitems carry the one-based index.
                    CellViewModel item = new CellViewModel { RowId = rowId, Value = row.RowId == 0 ? -1 : rowId, ColumnId = 0 };
                    rowId++;

                    foreach (HeaderViewModel column in this.ColumnHeaders) {
                        string productModelId = ((UIDataItem)column.Value).Id;
                        // Finds the mapping model whose comma-separated Ids contain the column Id.
                        // Matching is exact after splitting, with no trimming, and a null Ids
                        // never matches. SingleOrDefault throws if two models list the same Id.
                        InternalInstrumentModel pm = this.featuresMapping.ProductModels
                            .SingleOrDefault(model =>
                                model.Ids?.Split(',')?.Contains(productModelId) ?? false);

                        string featureKey = ((UIDataItem)rowItem.Value).Id;
                        // A missing model gives a null feature. Duplicate feature keys within one
                        // model make SingleOrDefault throw.
                        Feature feature = pm?.Features.SingleOrDefault(f => f.Key == featureKey);

                        // The cell Id is model Id, a dot, then feature key. A feature with a value
                        // gets the label key "String.Family.FeatureValue.{key}.{value}". A feature
                        // with a null value gets the "Tick" graphic. An absent feature gets
                        // neither and stays blank.
                        item.Subitems.Add(
                            new CellViewModel {
                                ColumnId = this.ColumnHeaders.IndexOf(column),
                                RowId = rowId,
                                Value = new UIDataItem {
                                    Id = productModelId + "." + featureKey,
                                    LabelKey = feature?.Value != null ? "String.Family.FeatureValue." + featureKey + "." + feature.Value : null,
                                    GraphicKey = feature != null && feature.Value == null ? "Tick" : null
                                }
                            });
                    }

                    items.Add(item);
                }
            }

            this.Items.Reset(items);
        }

        /// <summary>
        /// Activation events that arrive while the view is inactive are ignored.
        /// </summary>
        private void OnInstrumentActivation(InstrumentActivationEvent e) {
            if (this.IsActive) {
                this.ReCreateItems();
            }
        }

        /// <summary>
        /// Rows are not rebuilt because they come only from the feature groups document loaded in
        /// Initialize.
        /// </summary>
        private void ReCreateItems() {
            this.CreateColumnHeaders();
            this.CreateItems();
        }

        public bool IsActive {
            get {
                return this.isActive;
            }

            set {
                // The event is raised on every assignment, even when the value is unchanged.
                this.isActive = value;

                this.IsActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public IUICommand BackCommand { get; private set; }

        protected readonly Lazy<ISortingService> sortingService;

        protected readonly Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport;

        private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;

        public UICollection<HeaderViewModel> RowHeaders { get; }

        public UICollection<HeaderViewModel> ColumnHeaders { get; }

        public UICollection<CellViewModel> Items { get; }
    }
}
