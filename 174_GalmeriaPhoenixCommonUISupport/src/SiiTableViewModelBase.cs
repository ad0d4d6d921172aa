/*
 * Builds a side-by-side table of SII measurement values for the current fitting session. Configure
 * must first supply the data provider and sorting context, or Initialize throws. Initialize then
 * fetches the measurements and rebuilds the matrix header, the column headers, the row headers and
 * the cells. There is one row per distinct level, ordered by the sorting service. Each row has a
 * right column 0, a middle level column 1 and a left column 2, and a side column appears only when
 * that instrument is selected. The table is rebuilt on an instrument-settings requery or a
 * completed measurement for the same session.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Implements ITransitionAware so navigation can ask whether this view should close before
    /// another view opens.
    /// </summary>
    public abstract class SiiTableViewModelBase : PhoenixViewModelBase, ITransitionAware
    {
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        /// <summary>
        /// Null until Configure runs; Initialize checks this before any data is read.
        /// </summary>
        private ISiiDataProvider siiDataProvider;
        

        /// <summary>
        /// Region that ShouldICloseBeforeOpeningNewView compares the target region against.
        /// </summary>
        protected abstract string MainRegionName { get; }

        protected SiiTableViewModelBase(Lazy<ISortingService> sortingService,
                                        IViewModelSupport viewModelSupport,
                                        Lazy<IFittingSupport> fittingSupport,
                                        Lazy<IPhoenixStringResolver> stringResolver,
                                        Lazy<ISelectionSupport> selectionSupport)
                                           : base(viewModelSupport)
        {
            this.sortingService = sortingService;
            this.fittingSupport = fittingSupport;
            this.stringResolver = stringResolver;
            this.selectionSupport = selectionSupport;
        }

        /// <summary>
        /// Set by InitializeItems to one header per level row, whose Value is the level as text.
        /// </summary>
        [LanguageChangeAware]
        public IList<HeaderViewModel> RowHeaders
        {
            get => GetBackingValue<IList<HeaderViewModel>>(nameof(RowHeaders));
            private set => SetBackingValue(value, nameof(RowHeaders));
        }

        /// <summary>
        /// Passed to the sorting service when ordering level rows.
        /// </summary>
        private string sortingContext;
        /// <summary>
        /// Only stores references; it must be called before Initialize, and the new provider is
        /// first used on the next rebuild.
        /// </summary>
        public void Configure(ISiiDataProvider dataProvider, string newSortingContext)
        {
            sortingContext = newSortingContext;
            siiDataProvider = dataProvider;
        }
        

        [LanguageChangeAware]
        public IList<HeaderViewModel> ColumnHeaders
        {
            get => GetBackingValue<IList<HeaderViewModel>>(nameof(ColumnHeaders));
            private set => SetBackingValue(value, nameof(ColumnHeaders));
        }

        [LanguageChangeAware]
        public IList<HeaderViewModel> MatrixHeader
        {
            get => GetBackingValue<IList<HeaderViewModel>>(nameof(MatrixHeader));
            private set => SetBackingValue(value, nameof(MatrixHeader));
        }

        /// <summary>
        /// Flat cell list; each side cell holds three subitems for the Unaided, Pre and Post
        /// columns.
        /// </summary>
        public IList<CellViewModel> Items
        {
            get => GetBackingValue<IList<CellViewModel>>(nameof(Items));
            private set => SetBackingValue(value, nameof(Items));
        }

        public override void Initialize()
        {
            if (siiDataProvider == null)
            {
                throw new InvalidOperationException($"There is no sii data provider initialized. Call {nameof(Configure)} first.");
            }

            // Base initialization runs before the table is built from the provider.
            base.Initialize();
            InitializeSiiData();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<MeasurementStateChangedEvent>(OnMeasurementStateChanged);
        }

        protected override void RegisterCommands()
        {
            base.RegisterCommands();

            // The command can always execute; closing reports a false dialog result.
            RegisterCommand(new PhoenixCommand(CloseSiiTable, _ => true) { Id = "CloseSiiTable" });
        }

        private void CloseSiiTable(object obj)
        {
            DialogResult = false;
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<MeasurementStateChangedEvent>(OnMeasurementStateChanged);
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // Requeries for other fitting sessions are ignored; only this view's session triggers
            // a rebuild.
            if (eventData.FittingSessionId == fittingSupport.Value.SessionId)           
            {
                InitializeSiiData();
            }
        }

        private void OnMeasurementStateChanged(MeasurementStateChangedEvent e)
        {
            // Intermediate measurement states do not rebuild; only Complete for this session does.
            if (e.FittingSessionId == fittingSupport.Value.SessionId && 
                e.MeasurementState == RemMeasurementState.Complete)
            {
                InitializeSiiData();
            }
        }

        private void InitializeSiiData()
        {
            SiiMeasurement[] siiData = siiDataProvider.GetSiiMeasurements(fittingSupport.Value.SessionId);
           
            // Both header sets are rebuilt even when the provider returns null, because
            // InitializeItems is the only step that checks the data.
            InitializeMatrixHeader();
            InitializeHeaders();
            InitializeItems(siiData);
        }

        private void InitializeHeaders()
        {
            // Layout is a Right group, an unlabeled middle column and a Left group. With both
            // instruments selected that gives three groups; with only the left, two.
            ColumnHeaders = new UICollection<HeaderViewModel>();
            if (selectionSupport.Value.HasRightInstrument)
            {
                ColumnHeaders.Add(new HeaderViewModel
                {
                    Value = "Right",
                    SubHeaders = new UICollection<HeaderViewModel>
                    {
                        new HeaderViewModel{ Value = "Unaided" },
                        new HeaderViewModel{ Value = "Pre" },
                        new HeaderViewModel{ Value = "Post" }
                    }
                });
            }

            // The unlabeled middle column with one empty subheader lines up with the level cells
            // at ColumnId 1.
            ColumnHeaders.Add(new HeaderViewModel { SubHeaders = new UICollection<HeaderViewModel>{new HeaderViewModel()} });

            if (selectionSupport.Value.HasLeftInstrument)
            {
                ColumnHeaders.Add(new HeaderViewModel
                {
                    Value = "Left",
                    SubHeaders = new UICollection<HeaderViewModel>
                    {
                        new HeaderViewModel{ Value = "Unaided" },
                        new HeaderViewModel{ Value = "Pre" },
                        new HeaderViewModel{ Value = "Post" }
                    }
                });
            }
        }

        private void InitializeMatrixHeader()
        {
            var matrixHeader = new UICollection<HeaderViewModel>
            {
                new HeaderViewModel{ Value = "Levels", SubHeaders = new UICollection<HeaderViewModel>{new HeaderViewModel()}}
            };

            MatrixHeader = matrixHeader;
        }

        private void InitializeItems(SiiMeasurement[] siiData)
        {
            var items = new UICollection<CellViewModel>();
            var matrixHeader = new UICollection<HeaderViewModel>();

            // On null data this returns before assigning, so Items and RowHeaders keep their
            // previous values (null on the first load), and the new local collections are
            // discarded.
            if (siiData == null)
            {
                return;
            }

            var rowId = 0;
            // Each group key is one level value, and each group holds that level's measurements
            // for every side.
            var levels = siiData.GroupBy(m => m.LevelValue);            
            // The level's string form is used for both sort selectors.
            var sortedLevels = sortingService.Value.Sort(sortingContext, levels, c => c.Key.ToString(), c => c.Key.ToString());
            foreach (var level in sortedLevels)
            {
                // If several measurements share a level and side, only the first is shown; a
                // missing side yields null, which GetSubItems shows as not-applicable text.
                var right = level.FirstOrDefault(i => i.Side == StrictSide.Right);
                var left = level.FirstOrDefault(i => i.Side == StrictSide.Left);

                if (selectionSupport.Value.HasRightInstrument)
                {                    
                    // Column ids are fixed (0 right, 1 level, 2 left) even when a side is absent,
                    // so with only the left instrument a row has cells 1 and 2.
                    items.Add(new CellViewModel { ColumnId = 0, RowId = rowId, Subitems = GetSubItems(rowId, right) });
                }

                items.Add(new CellViewModel { ColumnId = 1, RowId = rowId});
                matrixHeader.Add(new HeaderViewModel { ColumnId = 1, RowId = rowId, Value = level.Key.ToString() });

                if (selectionSupport.Value.HasLeftInstrument)
                {
                    items.Add(new CellViewModel { ColumnId = 2, RowId = rowId, Subitems = GetSubItems(rowId, left) });
                }

                // Row ids are zero-based and follow the sorted level order.
                rowId++;
            }

            Items = items;
            RowHeaders = matrixHeader;
        }

        public bool ShouldICloseBeforeOpeningNewView(string viewName, string targetRegion, bool isPopupView)
        {
            // Closes only for a non-popup view opening in the main region; any other target keeps
            // this view open.
            if (isPopupView || targetRegion != MainRegionName)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds three subcells in Unaided, InitialAided, ValidationAided order to match the
        /// Unaided/Pre/Post subheaders. A null measurement makes all three not applicable.
        /// </summary>
        protected virtual UICollection<CellViewModel> GetSubItems(int rowId, SiiMeasurement measurement)
        {
            var subItems = new UICollection<CellViewModel>();
            subItems.Add(new CellViewModel { ColumnId = 0, RowId = rowId, Value = GetValueString(measurement?.Unaided)});
            subItems.Add(new CellViewModel { ColumnId = 1, RowId = rowId, Value = GetValueString(measurement?.InitialAided) });
            subItems.Add(new CellViewModel { ColumnId = 2, RowId = rowId, Value = GetValueString(measurement?.ValidationAided) });

            return subItems;
        }

        protected virtual string GetValueString(double? value)
        {
            // Rounds half away from zero and formats without culture, so 2.5 gives "3", -2.5 gives
            // "-3" and 2.4 gives "2". A missing value becomes the resolved not-applicable string.
            return value == null
                ? stringResolver.Value.GetString("String.SiiTable.NotApplicable")
                : ((int)Math.Round(value.Value, MidpointRounding.AwayFromZero)).ToString(CultureInfo.InvariantCulture);
        }
    }
}
