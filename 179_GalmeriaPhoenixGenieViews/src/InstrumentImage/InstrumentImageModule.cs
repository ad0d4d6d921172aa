/*
 * Registers view factories that pair InstrumentImageView with a view model for each named
 * instrument-image region, with a left and a right variant of each. Every factory callback runs
 * Configure to set the side, a configuration id and whether a side indicator shows. The thumbnail
 * views tie the indicator to a feature toggle. The transfer-settings views use
 * TransferSettingsInstrumentImageViewModel and also switch the fitting session owner to the
 * transfer source or target. Configure accepts these view models as well because
 * TransferSettingsInstrumentImageViewModel must derive from InstrumentImageViewModel.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.InstrumentImage
{
    /// <summary>
    /// Module that defines relevant view <-> viewmodel mappings.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class InstrumentImageModule : Module
    {
        /// <summary>
        /// moduleSupport is only handed to the base Module, which supplies RegisterViewFactory and
        /// IsFeatureEnabled.
        /// </summary>
        [ImportingConstructor]
        public InstrumentImageModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <inheritdoc/>
        public override void Initialize()
        {
            // The main left and right views use the "Default" configuration and leave the side
            // indicator at its false default.
            base.RegisterViewFactory<InstrumentImageView, InstrumentImageViewModel>(
                XbarRegionNames.InstrumentImageLeftView,
                regionId: XbarRegionNames.ReusablePartRegion,
                vm => Configure(vm, StrictSide.Left, "Default"));

            base.RegisterViewFactory<InstrumentImageView, InstrumentImageViewModel>(
                XbarRegionNames.InstrumentImageRightView,
                regionId: XbarRegionNames.ReusablePartRegion,
                vm => Configure(vm, StrictSide.Right, "Default"));

            // The feature check sits inside the callback, so it is evaluated each time a thumbnail
            // view model is configured, not once at registration.
            base.RegisterViewFactory<InstrumentImageView, InstrumentImageViewModel>(
                XbarRegionNames.InstrumentImageThumbnailLeftView,
                regionId: XbarRegionNames.ReusablePartRegion,
                vm => Configure(vm, StrictSide.Left, "IndicatorThumbnail", base.IsFeatureEnabled(FeatureName.LittProgramDuplicationv1)));

            base.RegisterViewFactory<InstrumentImageView, InstrumentImageViewModel>(
                XbarRegionNames.InstrumentImageThumbnailRightView,
                regionId: XbarRegionNames.ReusablePartRegion,
                vm => Configure(vm, StrictSide.Right, "IndicatorThumbnail", base.IsFeatureEnabled(FeatureName.LittProgramDuplicationv1)));

            // The user-instruction views differ from the default ones only in configuration id.
            base.RegisterViewFactory<InstrumentImageView, InstrumentImageViewModel>(
                XbarRegionNames.InstrumentImageUserInstructionLeftView,
                regionId: XbarRegionNames.ReusablePartRegion,
                vm => Configure(vm, StrictSide.Left, "UserInstruction"));

            base.RegisterViewFactory<InstrumentImageView, InstrumentImageViewModel>(
                XbarRegionNames.InstrumentImageUserInstructionRightView,
                regionId: XbarRegionNames.ReusablePartRegion,
                vm => Configure(vm, StrictSide.Right, "UserInstruction"));

            // All four transfer-settings views share the "UniformStretch" configuration. Only the
            // side and the source or target owner passed to ChangeFittingSessionOwner tell them
            // apart.
            base.RegisterViewFactory<InstrumentImageView, TransferSettingsInstrumentImageViewModel>(
                XbarRegionNames.InstrumentImageFullTransferSettingsSourceLeftView,
                regionId: XbarRegionNames.ReusablePartRegion,
                vm =>
                {
                    Configure(vm, StrictSide.Left, "UniformStretch");
                    vm.ChangeFittingSessionOwner(TemporarySessionOwner.CommonOwners.TransferSettingsSource);
                });
            base.RegisterViewFactory<InstrumentImageView, TransferSettingsInstrumentImageViewModel>(
                XbarRegionNames.InstrumentImageFullTransferSettingsSourceRightView,
                regionId: XbarRegionNames.ReusablePartRegion,
                vm =>
                {
                    Configure(vm, StrictSide.Right, "UniformStretch");
                    vm.ChangeFittingSessionOwner(TemporarySessionOwner.CommonOwners.TransferSettingsSource);
                });

            base.RegisterViewFactory<InstrumentImageView, TransferSettingsInstrumentImageViewModel>(
                XbarRegionNames.InstrumentImageFullTransferSettingsTargetLeftView,
                regionId: XbarRegionNames.ReusablePartRegion,
                vm =>
                {
                    Configure(vm, StrictSide.Left, "UniformStretch");
                    vm.ChangeFittingSessionOwner(TemporarySessionOwner.CommonOwners.TransferSettingsTarget);
                });
            base.RegisterViewFactory<InstrumentImageView, TransferSettingsInstrumentImageViewModel>(
                XbarRegionNames.InstrumentImageFullTransferSettingsTargetRightView,
                regionId: XbarRegionNames.ReusablePartRegion,
                vm =>
                {
                    Configure(vm, StrictSide.Right, "UniformStretch");
                    vm.ChangeFittingSessionOwner(TemporarySessionOwner.CommonOwners.TransferSettingsTarget);
                });
        }

        /// <summary>
        /// Configure writes all three properties on every call, so a view model created without an
        /// explicit showSideIndicator always ends up with it false.
        /// </summary>
        private static void Configure(InstrumentImageViewModel vm, StrictSide side, string configurationId, bool showSideIndicator = false)
        {
            vm.Side = side;
            vm.ConfigurationId = configurationId;
            vm.ShowSideIndicator = showSideIndicator;
        }
    }
}
