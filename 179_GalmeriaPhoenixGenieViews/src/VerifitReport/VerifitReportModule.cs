using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.VerifitReport
{
    /// <summary>
    /// Module for VeriFit Report
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class VerifitReportModule : Module
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VerifitReportModule"/> class.
        /// </summary>
        /// <param name="moduleSupport">The module support used to initialize the module.</param>
        [ImportingConstructor]
        public VerifitReportModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Initializes this module.
        /// </summary>
        public override void Initialize()
        {
            // The report view is requested by the string "VeriFitReportView", so renaming it means
            // updating every place that asks for this view.
            RegisterViewFactory<VerifitReportView, VerifitReportViewModel>("VeriFitReportView");
        }
    }
}
