using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.NavigationHost
{
    /// <summary>
    /// This is the named export and can be requested as "NavigationViewInteractionController". The
    /// selection controller below is exported without a name.
    /// </summary>
    [Export("NavigationViewInteractionController", typeof(IViewInteractionController), typeof(IPhoenixModule), IsSingleton = true)]
    public class NavigationViewInteractionController : ViewInteractionControllerBase
    {
        /// <summary>
        /// These view names must match the names the view factories register, such as
        /// "OrganizerView", or blocking will not reach those views.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<string> Views { get; } = new[] { "OrganizerView", "TaskPaneView", "ToolBarView" };

        [ImportingConstructor]
        public NavigationViewInteractionController(Lazy<IUserInteractionController> userInteractionController, IModuleSupport moduleSupport) : base(userInteractionController, moduleSupport)
        {
        }
    }

    [Export(typeof(IViewInteractionController), typeof(IPhoenixModule), IsSingleton = true)]
    public class SelectionViewInteractionController : ViewInteractionControllerBase
    {
        /// <summary>
        /// Same set as the navigation controller plus "InstrumentSelectionView", so the selection
        /// screen is blocked together with navigation.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<string> Views { get; } = new[] { "OrganizerView", "TaskPaneView", "ToolBarView", "InstrumentSelectionView" };

        [ImportingConstructor]
        public SelectionViewInteractionController(Lazy<IUserInteractionController> userInteractionController, IModuleSupport moduleSupport) : base(userInteractionController, moduleSupport)
        {
        }
    }

#if WINDOWS // the plain build holds the two view interaction controllers only (this module registers a WPF view)
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class NavigationHostModule : Module
    {
        /// <summary>
        /// Constructor
        /// </summary>
        [ImportingConstructor]
        public NavigationHostModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Initializes the module
        /// </summary>
        public override void Initialize()
        {
            // There is no fallback. With the toggle off, no "NavigationHostView" factory is
            // registered at all, unlike the organizer, which always registers a view.
            if(IsFeatureEnabled(FeatureName.Genie22_SecondScreenV1)) 
                {
                    RegisterViewFactory<NavigationHostView, NavigationHostViewModel>("NavigationHostView", "ReusablePartRegion");
                }
        }


    }
#endif
}
