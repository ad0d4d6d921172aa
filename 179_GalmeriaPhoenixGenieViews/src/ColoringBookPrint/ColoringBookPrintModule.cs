/*
 * Registers the coloring book print dialog in the modal dialog region, picking one of two view
 * classes by feature toggle while both share ColoringBookPrintViewModel.
 */
namespace Galmeria.Phoenix.GenieViews.ColoringBookPrint
{
    using Composition;
    using Configuration.FeatureToggles;
    using CommonUI;
    using Application.ApplicationCore;

    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class ColoringBookPrintModule : Module
    {
        [ImportingConstructor]
        public ColoringBookPrintModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Both branches use the same view name and region, so code that opens
            // ColoringBookPrintView does not depend on which view the toggle picked.
            if (this.IsFeatureEnabled(FeatureName.NewPatientFrontEndSupport))
                this.RegisterViewFactory<ColoringBookPrintView, ColoringBookPrintViewModel>("ColoringBookPrintView", "ModalDialogRegion");
            else
                this.RegisterViewFactory<ColoringBookPrintViewOld, ColoringBookPrintViewModel>("ColoringBookPrintView", "ModalDialogRegion");
        }
    }
}
