using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.About
{
    /// <summary>
    /// Registers the About dialog, which the menu and the quick tools open by its view name.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AboutModule : Module
    {
        [ImportingConstructor]
        public AboutModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            RegisterViewFactory<AboutView, AboutViewModel>("AboutView", "ModalDialogRegion");
        }
    }
}
