/*
 * Exports the client list as a singleton module whose Initialize registers one view factory under
 * "ClientListView" in "MainRegion".
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class ClientListModule : Module
    {
        [ImportingConstructor]
        public ClientListModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // The NewClientListView toggle picks the new or the old view; both use
            // ClientListViewModel.
            if (IsFeatureEnabled(FeatureToggles.FeatureName.NewClientListView))

                RegisterViewFactory<ClientListView, ClientListViewModel>("ClientListView", "MainRegion");
            else
                RegisterViewFactory<ClientListOldView, ClientListViewModel>("ClientListView", "MainRegion");
        }
    }
}
