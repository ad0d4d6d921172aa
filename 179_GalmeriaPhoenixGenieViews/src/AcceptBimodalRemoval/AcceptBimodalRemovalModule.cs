using Galmeria.Phoenix.GenieViews.AcceptNewSelection;

namespace Galmeria.Phoenix.GenieViews.AcceptBimodalRemoval
{
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Application.ApplicationCore;

    /// <summary>
    /// Defines a phoenix module which binds together all functionality related to presenting the "Accept bimodal removal" view.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AcceptBimodalRemovalModule : Module
    {
        /// <summary>
        /// The same key is used for both view registrations below, so whichever feature toggle
        /// branch runs, callers activate the dialog by this one name.
        /// </summary>
        public const string AcceptBimodalRemoval = "AcceptBimodalRemoval";

        /// <summary>
        /// Instantiates a new instance of the <see cref="AcceptBimodalRemovalModule"/> class.
        /// </summary>
        /// <param name="moduleSupport"></param>
        [ImportingConstructor]
        public AcceptBimodalRemovalModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Called by Prism to treat this object as a module.
        /// </summary>
        public override void Initialize()
        {
            // The toggle picks the view only. The view-model and region stay the same, so the
            // dialog behaves alike under both toggle states.
            if (IsFeatureEnabled(Phoenix.Configuration.FeatureToggles.FeatureName.BusinessLogicBitFlow))
            {
                // Registered into the modal dialog region, so the view shows as a modal dialog and
                // not inside the main layout.
                RegisterViewFactory<AcceptNewSelectionView, AcceptBimodalRemovalViewModel>(
                    AcceptBimodalRemoval,
                    RegionNames.ModalDialogRegion);
            }
            else
            {
                RegisterViewFactory<AcceptNewSelectionOldView, AcceptBimodalRemovalViewModel>(
                    AcceptBimodalRemoval,
                    RegionNames.ModalDialogRegion);
            }
        }
    }
}
