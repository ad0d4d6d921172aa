#region

using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Configuration.FeatureToggles;

#endregion

namespace Galmeria.Phoenix.GenieViews.BasicFitting
{
    /// <summary>
    /// Class BasicFittingModule.
    /// Implements the <see cref="Module" />.
    /// </summary>
    /// <seealso cref="Module" />
    public abstract class BasicFittingModule : Module
    {
        /// <summary>
        /// The basic fitting graph selector view name constant.
        /// </summary>
        private const string BasicFittingGraphSelectorViewName = "GraphSelectorView";

        /// <summary>
        /// Defines the tinnitusSupport.
        /// </summary>
        private readonly ITinnitusSupport tinnitusSupport;

        /// <summary>
        /// Gets the DesiredPanels.
        /// </summary>
        protected abstract string[] DesiredPanels { get; }

        /// <summary>
        /// Gets the RemGraphSelectorViewName.
        /// </summary>
        protected abstract string RemGraphSelectorViewName { get; }

        /// <summary>
        /// Gets the BasicGraphViewNames.
        /// </summary>
        protected abstract Sideable<string> BasicGraphViewNames { get; }

        /// <summary>
        /// Gets the RemGraphViewNames.
        /// </summary>
        protected abstract Sideable<string> RemGraphViewNames { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicFittingModule"/> class.
        /// </summary>
        /// <param name="tinnitusSupport">The tinnitusSupport<see cref="ITinnitusSupport"/>.</param>
        /// <param name="moduleSupport">The moduleSupport<see cref="IModuleSupport"/>.</param>
        protected BasicFittingModule(ITinnitusSupport tinnitusSupport, IModuleSupport moduleSupport)
          : base(moduleSupport)
        {
            this.tinnitusSupport = tinnitusSupport;
        }

        /// <summary>
        /// The Initialize.
        /// </summary>
        public override void Initialize()
        {
            // The feature toggle picks the view type for both screens, but each screen gets the
            // same view model configuration apart from the graph selector view name.
            if (IsFeatureEnabled(FeatureName.BasicFittingLargeGraphsScreenMvp))
            {
                // Basic fitting screen: no help id, panels enabled even without connected
                // instruments, available while the microphone is muted, tinnitus button following
                // configurability, not a REM view.
                RegisterViewFactory<BasicFittingView, BasicFittingViewModel>(FittingToolsRibbonGroupRegions.BasicFittingView, FittingToolsRibbonGroupRegions.MainRegion,
                vm => vm.Configure(DesiredPanels, null, false, true, tinnitusSupport.IsTinnitusConfigurable(), false,
                    "GraphSelectorWithMuteTinnitusView", BasicGraphViewNames));
                // REM screen: fixed help id, panels enabled only with a connected instrument,
                // unavailable while the microphone is muted, no tinnitus button, REM context on,
                // and a RemSettingsView placeable part.
                RegisterViewFactory<BasicFittingView, BasicFittingViewModel>(FittingToolsRibbonGroupRegions.REMView, FittingToolsRibbonGroupRegions.MainRegion,
                    vm => vm.Configure(DesiredPanels, "Help.23_Fitting_REM", true, false, false, true, RemGraphSelectorViewName,
                        RemGraphViewNames, "RemSettingsView"));
            }
            else
            {
                // Same configuration as the toggled-on branch, except the graph selector view is
                // the plain one rather than the one with the tinnitus mute control.
                RegisterViewFactory<BasicFittingOldView, BasicFittingViewModel>(FittingToolsRibbonGroupRegions.BasicFittingView, FittingToolsRibbonGroupRegions.MainRegion,
                vm => vm.Configure(DesiredPanels, null, false, true, tinnitusSupport.IsTinnitusConfigurable(), false,
                    BasicFittingGraphSelectorViewName, BasicGraphViewNames));
                RegisterViewFactory<BasicFittingOldView, BasicFittingViewModel>(FittingToolsRibbonGroupRegions.REMView, FittingToolsRibbonGroupRegions.MainRegion,
                    vm => vm.Configure(DesiredPanels, "Help.23_Fitting_REM", true, false, false, true, RemGraphSelectorViewName,
                        RemGraphViewNames, "RemSettingsView"));
            }
        }
    }
}
