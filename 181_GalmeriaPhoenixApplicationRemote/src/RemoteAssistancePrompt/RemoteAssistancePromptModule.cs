/*
 * Registers the remote assistance prompt view and its view model under the view's name in the
 * ModalDialogRegion when the module initializes; nothing else happens here.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistancePrompt;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.RemoteAssistancePrompt
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class RemoteAssistancePromptModule : Module
    {
        [ImportingConstructor]
        public RemoteAssistancePromptModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            this.RegisterViewFactory<RemoteAssistancePromptView, RemoteAssistancePromptViewModel>(nameof(RemoteAssistancePromptView), "ModalDialogRegion");
        }
    }
}
