using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Dialogs;
using Galmeria.Phoenix.Composition;
#if WINDOWS
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.Confirmation;
#endif

namespace Galmeria.Phoenix.GenieViews.SessionLoadError
{
    /// <summary>
    /// The brand's session-load error module over the shared module of 174 (no concrete module of it was held): the
    /// dialogs a loaded session that is invalid or of a version not valid here opens (the development-mode dialog is
    /// registered by its own module).
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class SessionLoadErrorGenieModule : SessionLoadErrorModuleBase
    {
        [ImportingConstructor]
        public SessionLoadErrorGenieModule(Lazy<IConfirmationService> confirmationService, Lazy<IFittingSupport> fittingSupport, IModuleSupport moduleSupport)
            : base(confirmationService, fittingSupport, moduleSupport)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
#if WINDOWS // the plain build holds no WPF views: the two dialogs are registered by the Windows build only
            if (IsFeatureEnabled(FeatureName.NewConfirmationDialog))
            {
                RegisterViewFactory<ConfirmationView, SessionLoadErrorViewModel>("SessionLoadErrorView", "ModalDialogRegion", vm => vm.Configure("SessionLoadErrorView"));
                RegisterViewFactory<ConfirmationView, SessionLoadErrorViewModel>("SessionLoadInvalidVersionView", "ModalDialogRegion", vm => vm.Configure("SessionLoadInvalidVersionView"));
                return;
            }

            RegisterViewFactory<ConfirmationOldView, SessionLoadErrorViewModel>("SessionLoadErrorView", "ModalDialogRegion", vm => vm.Configure("SessionLoadErrorView"));
            RegisterViewFactory<ConfirmationOldView, SessionLoadErrorViewModel>("SessionLoadInvalidVersionView", "ModalDialogRegion", vm => vm.Configure("SessionLoadInvalidVersionView"));
#endif
        }
    }
}
