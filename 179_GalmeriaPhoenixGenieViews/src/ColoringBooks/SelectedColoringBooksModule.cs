/*
 * Registers the selected coloring books view and its view model with the composition framework, so
 * the view can be created by name and placed in the report region.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ColoringBooks
{
    /// <summary>
    /// Provides the module for view <see cref="SelectedColoringBooksView"/>.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class SelectedColoringBooksModule : Module
    {
        /// <summary>
        /// The module support is passed straight to the base class.
        /// </summary>
        [ImportingConstructor]
        public SelectedColoringBooksModule(IModuleSupport moduleSupport) :
            base (moduleSupport)
        { }

        /// <summary>
        /// Initialize module.
        /// </summary>
        public override void Initialize()
        {
            // Pairs the view with its view model under the view's class name, targeting the region
            // named "ReportRegion".
            this.RegisterViewFactory<SelectedColoringBooksView, SelectedColoringBooksViewModel>
                (nameof(SelectedColoringBooksView), "ReportRegion");
        }
    }
}
