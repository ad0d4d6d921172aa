using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.TinnitusGuideReport
{
    /// <summary>
    /// Module for TinnitusGuideReportView
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TinnitusGuideReportModule : Module
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TinnitusGuideReportModule" /> class.
        /// </summary>
        /// <param name="moduleSupport">Support needed by modules.</param>
        [ImportingConstructor]
        public TinnitusGuideReportModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Registers the tinnitus guide report view.
        /// </summary>
        public override void Initialize()
        {
            // Registers under "TinnitusGuideView", which differs from the view type name
            // TinnitusGuideReportView. Lookups must use the registered string, not the type name.
            this.RegisterViewFactory<TinnitusGuideReportView, TinnitusGuideReportViewModel>("TinnitusGuideView", "ReportRegion");
        }
    }
}
