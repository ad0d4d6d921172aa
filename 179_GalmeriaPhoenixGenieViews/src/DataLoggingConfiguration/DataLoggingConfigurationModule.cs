/*
 * Registers the data-logging configuration views in the reusable-part region and picks one of two
 * view/view-model families from a feature toggle. With the toggle on, each of three modes (plain,
 * summary, usage) is registered twice, once per side, and the factory callback stamps the side and
 * the mode flags onto each new view model. With it off, each mode is registered once against the
 * older view model, which covers both sides itself. The modes differ only in the values of
 * ShowAllProgramsOption and ShowProgramSelection.
 */
namespace Galmeria.Phoenix.GenieViews.DataLoggingConfiguration
{
    using Application.ApplicationCore;
    using Configuration.FeatureToggles;
    using Composition;
    using CommonUI;
    using UiRegions = Galmeria.Phoenix.CommonUI.RegionNames; // the region names the module reads as UiRegions are 172's RegionNames ("ReusablePartRegion")

    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class DataLoggingConfigurationModule : Module
    {
        [ImportingConstructor]
        public DataLoggingConfigurationModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // The toggle is read only here, so which view names exist depends on its state when
            // Initialize runs.
            if (IsFeatureEnabled(FeatureName.NewSensorialTherapyExplorer))
            {
                // Plain pair: program selection is shown without the all-programs option, and each
                // name's Right/Left suffix matches the side passed.
                this.RegisterViewFactory<DataLoggingConfigurationView, DataLoggingConfigurationViewModel>("DataLoggingConfigurationRightView", UiRegions.ReusablePartRegion, vm => Configure(vm, showAllProgramsOption: false, showPrograms: true, StrictSide.Right));
                this.RegisterViewFactory<DataLoggingConfigurationView, DataLoggingConfigurationViewModel>("DataLoggingConfigurationLeftView", UiRegions.ReusablePartRegion, vm => Configure(vm, showAllProgramsOption: false, showPrograms: true, StrictSide.Left));

                // Summary pair: program selection and the all-programs option are both on.
                this.RegisterViewFactory<DataLoggingConfigurationView, DataLoggingConfigurationViewModel>("DataLoggingConfigurationSummaryRightView", UiRegions.ReusablePartRegion, vm => Configure(vm, showAllProgramsOption: true, showPrograms: true, StrictSide.Right));
                this.RegisterViewFactory<DataLoggingConfigurationView, DataLoggingConfigurationViewModel>("DataLoggingConfigurationSummaryLeftView", UiRegions.ReusablePartRegion, vm => Configure(vm, showAllProgramsOption: true, showPrograms: true,  StrictSide.Left));

                // Usage pair: program selection is off, which the old view model treats as all
                // programs displayed whatever the configuration says.
                this.RegisterViewFactory<DataLoggingConfigurationView, DataLoggingConfigurationViewModel>("DataLoggingConfigurationUsageRightView", UiRegions.ReusablePartRegion, vm => Configure(vm, showAllProgramsOption: true, showPrograms: false, StrictSide.Right));
                this.RegisterViewFactory<DataLoggingConfigurationView, DataLoggingConfigurationViewModel>("DataLoggingConfigurationUsageLeftView", UiRegions.ReusablePartRegion, vm => Configure(vm, showAllProgramsOption: true, showPrograms: false, StrictSide.Left));
            }
            else
            {
                // The old family takes no side, so these names carry no Left/Right suffix.
                this.RegisterViewFactory<DataLoggingConfigurationOldView, DataLoggingConfigurationOldViewModel>("DataLoggingConfigurationView", UiRegions.ReusablePartRegion, vm => Configure(vm, showAllProgramsOption: false, showPrograms: true));
                this.RegisterViewFactory<DataLoggingConfigurationOldView, DataLoggingConfigurationOldViewModel>("DataLoggingConfigurationSummaryView", UiRegions.ReusablePartRegion, vm => Configure(vm, showAllProgramsOption: true, showPrograms: true));
                this.RegisterViewFactory<DataLoggingConfigurationOldView, DataLoggingConfigurationOldViewModel>("DataLoggingConfigurationUsageView", UiRegions.ReusablePartRegion, vm => Configure(vm, showAllProgramsOption: true, showPrograms: false));
            }
        }

        /// <summary>
        /// Overload for the new view model; the registrations pass the side positionally after the
        /// two named flags.
        /// </summary>
        private static void Configure(DataLoggingConfigurationViewModel vm, bool showAllProgramsOption, bool showPrograms, StrictSide side)
        {
            vm.Side = side;
            vm.ShowAllProgramsOption = showAllProgramsOption;
            vm.ShowProgramSelection = showPrograms;
        }

        /// <summary>
        /// Overload chosen for the old view model, which has no Side to set.
        /// </summary>
        private static void Configure(DataLoggingConfigurationOldViewModel vm, bool showAllProgramsOption, bool showPrograms)
        {
            vm.ShowAllProgramsOption = showAllProgramsOption;
            vm.ShowProgramSelection = showPrograms;
        }
    }
}
