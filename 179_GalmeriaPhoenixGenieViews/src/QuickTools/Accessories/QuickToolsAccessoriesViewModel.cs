using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Accessories;
// using Galmeria.Phoenix.GenieViews.Accessories.AccessoriesOverview;
using System;
using System.Linq;

namespace Galmeria.Phoenix.GenieViews.QuickTools.Accessories
{
    /// <summary>
    /// the ViewModel of the Accessories View of Quick Tools
    /// </summary>
    [Export(typeof(QuickToolsAccessoriesViewModel), IsSingleton = false)]
    public class QuickToolsAccessoriesViewModel : AccessoriesViewModel, IContentAware
    {
        /// <summary>
        /// Used only to decide whether the accessories tile has anything to show.
        /// </summary>
        private readonly Lazy<ISelectionSupport> selectionSupport;

        /// <summary>
        /// Gets the command that navigates to the Accessories screen.
        /// </summary>
        public IPhoenixCommand ToAccessoriesCommand { get; set; }

        [ImportingConstructor]
        public QuickToolsAccessoriesViewModel(
             Lazy<IViewFactoryCatalog> viewFactoryCatalog,
             IViewModelSupport viewModelSupport,
             Lazy<ISelectionSupport> selectionSupport,
             AccessoriesOverview.Factory accessoriesOverviewFactory)
             : base(viewFactoryCatalog, viewModelSupport, accessoriesOverviewFactory)
        {
            this.selectionSupport = selectionSupport;
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Wraps the shared "To_Accessories" navigation command and only supplies the quick
            // tools label.
            ToAccessoriesCommand = new UICommand(GetCommand("To_Accessories"))
            {
                LabelKey = "String.QuickTool.Command.Accessories.Label"
            };
        }

        /// <summary>
        /// Gets a value indicating whether current view has content to show, i.e. whether any selected instrument has wireless RF.
        /// </summary>
        public bool HasContentToShow
        {
            // Evaluated on each read, so it reflects the current selection; it returns false when
            // no instruments are selected.
            get { return selectionSupport.Value.Instruments.Any(InstrumentFeatures.HasWirelessRF); }
        }

        /// <summary>
        /// Initialized with an empty delegate so raising it never needs a null check; IsEnabled is
        /// constant, so nothing here raises it.
        /// </summary>
        public virtual event EventHandler IsEnabledChanged = delegate { };

        /// <summary>
        /// Gets whether this content area can be activated. Always true.
        /// </summary>
        public virtual bool IsEnabled { get { return true; } }
    }
}
