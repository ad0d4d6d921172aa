namespace Galmeria.Phoenix.GenieViews.TaskPane
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    /// <summary>
    /// Class defining TaskPane module.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TaskPaneModule : Module
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TaskPaneModule"/> class.
        /// </summary>
        /// <param name="moduleSupport">The module support.</param>
        [ImportingConstructor]
        public TaskPaneModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // The task pane always registers; the client info view is added to the same region
            // only when the static task pane feature is on.
            RegisterViewFactory<TaskPaneView, TaskPaneViewModel>(nameof(TaskPaneView), RegionNames.ReusablePartRegion);

            if (IsFeatureEnabled(FeatureName.StaticTaskPane))
            {
                RegisterViewFactory<ClientInfoView, ClientInfoViewModel>(nameof(ClientInfoView), RegionNames.ReusablePartRegion);
            }
        }
    }
}
