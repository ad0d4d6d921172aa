using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Module = Galmeria.Phoenix.CommonUI.Module; (the project declares this alias for every file)

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow
{
    [Export(typeof(Application.ApplicationCore.IPhoenixModule), IsSingleton = true)]
    public class DetectConnectOneWindowModule : Module
    {
        /// <summary>
        /// This view is intended to host the detectconnect steps in one window.
        /// </summary>
        public const string ViewName = "DetectConnectOneWindowView";

        [ImportingConstructor]
        public DetectConnectOneWindowModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// The feature toggle is read once at module start, so switching it affects only views
        /// registered afterwards.
        /// </summary>
        public override void Initialize()
        {
#if WINDOWS // the plain build holds no WPF views: the one-window dialog is registered by the Windows build only
            var newWizardIsEnabled = this.IsFeatureEnabled(FeatureName.WizardRedesignPhase2);
            if(newWizardIsEnabled)
            {
                // Both branches register under the same view name and region, so callers never
                // need to know which view is active.
                RegisterViewFactory<DetectConnectOneWindowView, DetectConnectOneWindowViewModel>(
                    viewName: ViewName,
                    regionId: "ModalDialogRegion");
            }
            else
            {
                RegisterViewFactory<DetectConnectOneWindowOldView, DetectConnectOneWindowViewModel>(
                    viewName: ViewName,
                    regionId: "ModalDialogRegion");
            }
#endif
        }
    }
}
