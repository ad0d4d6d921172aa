/*
 * Registers five named client report views in "ReportRegion", each pairing ClientReportView with
 * ClientReportGenieViewModel and a callback that sets display flags on the view model. The five
 * protected flag properties feed those callbacks. The simple, graphs, numbers and full views
 * differ only in which of ShowNumbers, ShowGraphs and ShowBasicProgramInfo they switch off. The
 * transfer settings view forces most flags off and marks the view model as a transfer settings
 * report.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ClientReport
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class ClientReportGenieModule : ClientReportModule
    {
        /// <summary>
        /// Each flag is read inside the callbacks when they run, not copied at registration, so a
        /// subclass that overrides one changes every view that reads it. Relative MPO is off here
        /// and the other four are on.
        /// </summary>
        protected override bool ShowPersonalizationData => true;
        protected override bool ShowAdaptationManagerStep => true;
        protected override bool ShowFittingLevel => true;
        protected override bool ShowRealEarData => true;
        protected override bool ShowMpoAsRelative => false;

        [ImportingConstructor]
        public ClientReportGenieModule(
            IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Flags a callback does not set keep whatever value the view model already has. This
            // view switches off numbers, graphs and basic program info.
            RegisterViewFactory<ClientReportView, ClientReportGenieViewModel>("ClientReportSimpleView", "ReportRegion", (vm) =>
            {
                vm.ShowNumbers = false;
                vm.ShowGraphs = false;
                vm.ShowBasicProgramInfo = false;
                vm.ShowPersonalizationData = ShowPersonalizationData;
                vm.ShowAdaptationManagerStep = ShowAdaptationManagerStep;
                vm.ShowFittingLevel = ShowFittingLevel;
                vm.ShowRealEarData = ShowRealEarData;
                vm.ShowMpoAsRelative = ShowMpoAsRelative;
            });

            // Only numbers are switched off, so graphs and basic program info stay at the view
            // model's own values.
            RegisterViewFactory<ClientReportView, ClientReportGenieViewModel>("ClientReportGraphsView", "ReportRegion", (vm) => 
            {
                vm.ShowNumbers = false;
                vm.ShowPersonalizationData = ShowPersonalizationData;
                vm.ShowAdaptationManagerStep = ShowAdaptationManagerStep;
                vm.ShowFittingLevel = ShowFittingLevel;
                vm.ShowRealEarData = ShowRealEarData;
                vm.ShowMpoAsRelative = ShowMpoAsRelative;
            });

            // Only graphs are switched off, so numbers and basic program info stay at the view
            // model's own values.
            RegisterViewFactory<ClientReportView, ClientReportGenieViewModel>("ClientReportNumbersView", "ReportRegion", (vm) => 
            {
                vm.ShowGraphs = false;
                vm.ShowPersonalizationData = ShowPersonalizationData;
                vm.ShowAdaptationManagerStep = ShowAdaptationManagerStep;
                vm.ShowFittingLevel = ShowFittingLevel;
                vm.ShowRealEarData = ShowRealEarData;
                vm.ShowMpoAsRelative = ShowMpoAsRelative;
            });

            // No section is forced off here, so every flag not listed keeps the view model's own
            // value.
            RegisterViewFactory<ClientReportView, ClientReportGenieViewModel>("ClientReportFullView", "ReportRegion", (vm) => 
            {
                vm.ShowPersonalizationData = ShowPersonalizationData;
                vm.ShowAdaptationManagerStep = ShowAdaptationManagerStep;
                vm.ShowFittingLevel = ShowFittingLevel;
                vm.ShowRealEarData = ShowRealEarData;
                vm.ShowMpoAsRelative = ShowMpoAsRelative;
            });

            // Personalization, real ear and relative MPO data are fixed to false regardless of the
            // module's flags. Only the adaptation manager step and the fitting level still follow
            // them.
            RegisterViewFactory<ClientReportView, ClientReportGenieViewModel>("ClientReportTransferSettingsView", "ReportRegion", (clientReportViewModel) =>
            {
                clientReportViewModel.ShowPersonalizationData = false;
                clientReportViewModel.ShowAdaptationManagerStep = ShowAdaptationManagerStep;
                clientReportViewModel.ShowGraphs = false;
                clientReportViewModel.ShowNumbers = false;
                clientReportViewModel.ShowFittingLevel = ShowFittingLevel;
                clientReportViewModel.ShowRealEarData = false;
                clientReportViewModel.ShowMpoAsRelative = false;
                clientReportViewModel.IsTransferSettingsReport = true;
            });
        }
    }
}
