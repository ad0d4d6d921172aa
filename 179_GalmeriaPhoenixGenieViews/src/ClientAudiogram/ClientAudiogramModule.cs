/*
 * Registers the client audiogram screen in MainRegion under the name ClientAudiogramView. The
 * ShowGraphValues feature toggle picks which of two view classes is used, while the view model
 * class stays the same, and each created view model starts on the subclass's DefaultAudiogramType.
 */
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;

namespace Galmeria.Phoenix.GenieViews.ClientAudiogram
{
    public abstract class ClientAudiogramModule : Module
    {
        protected abstract AudiogramType DefaultAudiogramType { get; }
        
        protected ClientAudiogramModule(IModuleSupport moduleSupport) : base(moduleSupport) { }

        public override void Initialize()
        {
            if (IsFeatureEnabled(FeatureName.ShowGraphValues))
            {
                RegisterViewFactory<ClientAudiogramView, ClientAudiogramViewModel>("ClientAudiogramView", "MainRegion", vm => vm.SelectedAudiogramType = this.DefaultAudiogramType);
            }
            else
            {
                RegisterViewFactory<ClientAudiogramOldView, ClientAudiogramViewModel>("ClientAudiogramView", "MainRegion", vm => vm.SelectedAudiogramType = this.DefaultAudiogramType);
            }

        }
    }
}
