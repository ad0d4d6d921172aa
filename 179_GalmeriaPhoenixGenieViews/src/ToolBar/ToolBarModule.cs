namespace Galmeria.Phoenix.GenieViews.ToolBar
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Class used to register the ToolBarView.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class ToolBarModule : Module
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolBarModule"/> class.
        /// </summary>
        /// <param name="moduleSupport">The module support.</param>
        [ImportingConstructor]
        public ToolBarModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            // This bar always registers into the toolbar region, whether or not the top bar is
            // also registered there.
            this.RegisterViewFactory<ToolBarView, ToolBarViewModel>(nameof(ToolBarView), RegionNames.ToolBarRegion);
        }
    }
}
