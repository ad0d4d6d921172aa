/*
 * Opens, closes and reports on the HCP missing region dialog by its view name, through the view
 * controller. Initialize registers the view and view model factory under that name in
 * "ModalDialogRegion", passing "RemoteAssistanceWindow" as the last argument. It also subscribes
 * to view activation and deactivation events. When those events concern this view, it republishes
 * them as the dialog-specific opened and closed events, whether the view was changed through this
 * controller or elsewhere.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.Views.HcpMissingRegion;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.HcpMissingRegion
{
    [Export(typeof(IHcpMissingRegionWindowController), typeof(IPhoenixModule), IsSingleton = true)]
    public class HcpMissingRegionWindowModule : Module, IHcpMissingRegionWindowController
    {
        private readonly Lazy<IViewController> viewController;
        /// <summary>
        /// The view type's name is the single key for registering, opening, closing, querying and
        /// filtering events, so all of these stay consistent.
        /// </summary>
        private const string HcpMissingRegionViewName = nameof(HcpMissingRegionView);
        
        [ImportingConstructor]
        public HcpMissingRegionWindowModule(Lazy<IViewController> viewController, IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.viewController = viewController;
        }

        public override void Initialize()
        {
            SubscribeToEvent<AfterNewViewActivated>(OnAfterNewViewActivated, EventThread.Posted);
            SubscribeToEvent<ViewDeactivatedEvent>(OnViewDeactivated, EventThread.Posted);

            RegisterViewFactory<HcpMissingRegionView, HcpMissingRegionViewModel>(HcpMissingRegionViewName, "ModalDialogRegion", null,
                "RemoteAssistanceWindow");
        }

        public void Open()
        {
            viewController.Value.ActivateView(HcpMissingRegionViewName);
        }

        public void Close()
        {
            viewController.Value.CloseView(HcpMissingRegionViewName);
        }

        /// <summary>
        /// Asks the view controller each time rather than caching, so the answer reflects views
        /// opened or closed by other code.
        /// </summary>
        public bool IsOpened => viewController.Value.IsInActiveViews(HcpMissingRegionViewName);

        private void OnAfterNewViewActivated(AfterNewViewActivated e)
        {
            // Activation events for all other views pass through without effect.
            if (e.ViewName == HcpMissingRegionViewName)
            {
                PublishEvent(new HcpMissingRegionOpenedEvent());
            }
        }

        private void OnViewDeactivated(ViewDeactivatedEvent e)
        {
            if (e.ViewName == HcpMissingRegionViewName)
            {
                PublishEvent(new HcpMissingRegionWindowClosedEvent());
            }
        }
    }

    /// <summary>
    /// Published with no payload; subscribers only learn that the dialog became active.
    /// </summary>
    public class HcpMissingRegionOpenedEvent : PhoenixEvent<HcpMissingRegionOpenedEvent>
    {
    }

    /// <summary>
    /// Published whenever the dialog view is deactivated, whichever code closed it.
    /// </summary>
    public class HcpMissingRegionWindowClosedEvent : PhoenixEvent<HcpMissingRegionWindowClosedEvent>
    {
    }
}
