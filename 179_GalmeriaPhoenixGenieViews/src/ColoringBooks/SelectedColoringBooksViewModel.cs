/*
 * A report view model that takes the coloring pages handed to it at initialization and keeps only
 * their keys, in the order given, for later printing. Shared report setup, including the injected
 * managers and services passed to the constructor, is left to the report base class, which runs
 * before the keys are read. The key list is kept through the base class's backing-value storage
 * rather than a private field.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.ColoringBookPrint;

namespace Galmeria.Phoenix.GenieViews.ColoringBooks
{
    /// <summary>
    /// ViewModel for selected coloring books
    /// </summary>
    [Export(typeof(SelectedColoringBooksViewModel), IsSingleton = false)]
    public class SelectedColoringBooksViewModel : GenieViews.Reports.ReportViewModelBase
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        [ImportingConstructor]
        public SelectedColoringBooksViewModel(IViewModelSupport viewModelSupport,
                                          Lazy<ITemporarySessionManager> temporarySessionManager,
                                          Lazy<ITrimmerManager> trimmerManager,
                                          Lazy<IAcousticsManager> acousticsManager,
                                          Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
                                          Lazy<ISortingService> sortingService,
                                          Lazy<ILocalControlsSupport> localControlsSupport) 
            : base(viewModelSupport, trimmerManager, frequencyLoweringTrimmerHelper, temporarySessionManager, acousticsManager, sortingService, localControlsSupport)
        {
        }

        /// <inheritdoc/>
        public override void Initialize(object state, string locale)
        {
            // The base report initialization runs first, before the coloring-page keys are
            // captured.
            base.Initialize(state, locale);

            // The cast yields null for a null state or any state that is not a coloring-page
            // array.
            ColoringPage[]? selectedColoringPages = state as ColoringPage[];

            // When no coloring pages arrive, the key list keeps whatever value it already had.
            if (selectedColoringPages != null)
            {
                // The projection keeps array order, so pages with keys "p1" and "p2" give ["p1",
                // "p2"].
                SelectedColoringPagesKeys = selectedColoringPages.Select(cp => cp.Key).ToArray();
            }
        }

        /// <summary>
        /// Contains keys of Coloring Pages in printing order.
        /// </summary>
        public string[] SelectedColoringPagesKeys
        {
            // The value is read from and written to the base class's backing store under this
            // property.
            get => GetBackingValue<string[]>();
            set => SetBackingValue(value);
        }

        #endregion
    }
}
