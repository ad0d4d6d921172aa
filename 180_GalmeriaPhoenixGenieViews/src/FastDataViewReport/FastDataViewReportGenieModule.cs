using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FastDataViewReport
{
    /// <summary>
    /// Registers the fast data-view report (no part registered a view for report "FastDataViewReport", which 174 PdfFileLogic
    /// renders through the view named "FastDataViewReportView" when 179 SaveSettingsModule stores the session's quick view; written as
    /// its neighbour ClientReportGenieModule registers the client report with the brand's view model).
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class FastDataViewReportGenieModule : Module
    {
        [ImportingConstructor]
        public FastDataViewReportGenieModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            RegisterViewFactory<FastDataViewReportView, FastDataViewReportGenieViewModel>("FastDataViewReportView", "ReportRegion");
        }
    }
}
