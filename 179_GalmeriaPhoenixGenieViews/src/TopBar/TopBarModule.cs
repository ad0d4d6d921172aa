namespace Galmeria.Phoenix.GenieViews.TopBar
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    /// <summary>
    /// Class used to register the TopBarView.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TopBarModule : Module
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TopBarModule"/> class.
        /// </summary>
        /// <param name="moduleSupport">The module support.</param>
        [ImportingConstructor]
        public TopBarModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            // The top bar registers only when the static task pane feature is on, and it goes into
            // the same toolbar region as ToolBarView, so the feature flag decides which bar that
            // region can host.
            if (IsFeatureEnabled(FeatureName.StaticTaskPane))
            {
                // The view and its view model are created through a factory, so each view gets its
                // own non-singleton TopBarViewModel.
                this.RegisterViewFactory<TopBarView, TopBarViewModel>(
                    nameof(TopBarView),
                    RegionNames.ToolBarRegion);
            }
        }
    }
}
