/*
 * Registers two views in MainRegion that both use AutoFitReportView but have different view
 * models. "AutoFitReportView" gets the insertion-gain view model and "SpeechmappingReportView"
 * gets the speechmapping view model. The module itself is exported as a single IPhoenixModule
 * instance.
 */
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.GenieViews.AutoFitReport
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AutoFitReportModule : Module
    {
        [ImportingConstructor]
        public AutoFitReportModule(IModuleSupport moduleSupport) : base(moduleSupport) {}

        public override void Initialize()
        {
            this.RegisterViewFactory<AutoFitReportView, AutoFitInsertionGainReportViewModel>("AutoFitReportView", "MainRegion");
            this.RegisterViewFactory<AutoFitReportView, AutoFitSpeechmappingReportViewModel>("SpeechmappingReportView", "MainRegion");
        }
    }
}
