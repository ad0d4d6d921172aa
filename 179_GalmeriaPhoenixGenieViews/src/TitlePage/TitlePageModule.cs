using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.TitlePage
{
    /// <summary>
    /// TitlePageModule
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TitlePageModule : Module
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TitlePageModule"/> class. 
        /// </summary>
        /// <param name="moduleSupport">The module support.</param>
        [ImportingConstructor]
        public TitlePageModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Registers all views in this module
        /// </summary>
        public override void Initialize()
        {
            // Registers the title page under the key "TitlePageView" in "ReportRegion".
            this.RegisterViewFactory<TitlePageView, TitlePageViewModel>("TitlePageView", "ReportRegion");
        }
    }
}
