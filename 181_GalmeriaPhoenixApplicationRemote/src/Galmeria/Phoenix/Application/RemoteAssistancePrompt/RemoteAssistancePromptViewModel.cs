/*
 * A confirmation-dialog view model, created afresh on each resolution, that publishes
 * RemoteAssistanceUiReadyForLoginEvent once initialized. UiFlowModule reacts to that event by
 * starting the login through the state controller.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistancePrompt;

using Galmeria.Phoenix.Application.RemoteAssistance.Toggle;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

[Export(typeof(RemoteAssistancePromptViewModel), IsSingleton = false)]
public class RemoteAssistancePromptViewModel : ConfirmationDialogViewModelBase
{
    [ImportingConstructor]
    public RemoteAssistancePromptViewModel(IViewModelSupport viewModelSupport) : base(viewModelSupport)
    {
    }

    public override void Initialize()
    {
        base.Initialize();
        PublishEvent(new RemoteAssistanceUiReadyForLoginEvent());
    }
}
