/*
 * Registers the web view availability dialog at module initialization, mapping the name
 * "WebViewAvailabilityView" to its view and view model pair and placing it in the modal dialog
 * region.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.RemoteAssistance.WebViewAvailability;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Remote.WebViewAvailability
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class WebViewAvailabilityModule : Module
    {
        [ImportingConstructor]
        public WebViewAvailabilityModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            RegisterViewFactory<WebViewAvailabilityView, WebViewAvailabilityViewModel>("WebViewAvailabilityView", Region.ModalDialogRegion);
        }
    }
}
