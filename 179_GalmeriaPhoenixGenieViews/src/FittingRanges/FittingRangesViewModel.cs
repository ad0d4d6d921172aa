/*
 * View model for the fitting ranges dialog. On initialization it sets a minimum size. It also
 * tells navigation whether the dialog should close before another view opens.
 */
using System;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.GenieViews.FittingRanges
{
    [Export]
    public class FittingRangesViewModel : PhoenixViewModelBase, ITransitionAware
    {        
        [ImportingConstructor]
        public FittingRangesViewModel(IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
        }


        public Size? MinimumSize 
        {
            get { return GetBackingValue<Size?>(nameof(MinimumSize)); }
            set { SetBackingValue(value, nameof(MinimumSize)); }
        }

        public override void Initialize()
        {
            base.Initialize();

            // The preferred 980x640 minimum is clamped to the current monitor work area. For
            // example, a 1280x600 work area gives 980x600.
            var initialMinimumSize = new Size(980, 640);
            var currentScreenSize = MonitorHelper.CurrentMonitorWorkAreaSize;
            MinimumSize = new Size(
                Math.Min(initialMinimumSize.Width, currentScreenSize.Width), 
                Math.Min(initialMinimumSize.Height, currentScreenSize.Height));
        }

        /// <summary>
        /// Returns true only for a non-popup view opening in "MainRegion". The dialog therefore
        /// closes when the main content changes but stays open for popups and for views in other
        /// regions.
        /// </summary>
        public Boolean ShouldICloseBeforeOpeningNewView(String viewName, String targetRegion, Boolean isPopupView)
        {
            if (isPopupView || targetRegion != @"MainRegion")
                return false;
            return true;
        }
    }
}
