/*
 * Opens, closes and queries the reset password view through the view controller by its registered
 * name. It also turns the generic view activation and deactivation events into
 * reset-password-specific opened and closed events. Initialize subscribes both handlers and
 * registers the view factory. Open, Close and IsOpened share one name constant with that
 * registration, so they always address the registered view.
 */
using System;
using System.Collections.Concurrent;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.Views;
using Galmeria.Phoenix.Application.RemoteAssistance.Views.ResetPassword;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.ResetPassword
{
    /// <summary>
    /// Published when the reset password view is deactivated; carries no data.
    /// </summary>
    public class ResetPasswordWindowClosedEvent : PhoenixEvent<ResetPasswordWindowClosedEvent>
    {
    }

    [Export(new Type[] { typeof(IResetPasswordWindowController), typeof(IPhoenixModule) }, IsSingleton = true)]
    public class ResetPasswordWindowModule : Module, IResetPasswordWindowController
    {
        private readonly Lazy<IViewController> viewController;

        private const string ResetPasswordViewName = nameof(ResetPasswordView);

        [ImportingConstructor]
        public ResetPasswordWindowModule(Lazy<IViewController> viewController, IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.viewController = viewController;
        }

        public override void Initialize()
        {
            this.SubscribeToEvent<AfterNewViewActivated>(this.OnAfterNewViewActivated, EventThread.MainThread);
            this.SubscribeToEvent<ViewDeactivatedEvent>(this.OnViewDeactivated, EventThread.MainThread);
            this.RegisterViewFactory<ResetPasswordView, ResetPasswordViewModel>(ResetPasswordViewName, "ModalDialogRegion", null, "RemoteAssistanceWindow");
        }

        public void Open()
        {
            this.viewController.Value.ActivateView(ResetPasswordViewName);
        }

        public void Close()
        {
            this.viewController.Value.CloseView(ResetPasswordViewName);
        }

        // Reflects the view controller's active views at call time, independent of the opened and
        // closed events.
        public bool IsOpened => this.viewController.Value.IsInActiveViews(ResetPasswordViewName);

        private void OnAfterNewViewActivated(AfterNewViewActivated e)
        {
            // Activations of other views are ignored, so only this view raises the opened event.
            if (e.ViewName == ResetPasswordViewName)
            {
                this.PublishEvent(new ResetPasswordWindowOpenedEvent());
            }
        }

        private void OnViewDeactivated(ViewDeactivatedEvent e)
        {
            if (e.ViewName == ResetPasswordViewName)
            {
                this.PublishEvent(new ResetPasswordWindowClosedEvent());
            }
        }
    }
}
