using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.Application.RemoteAssistance.SessionFinalization
{
    /// <summary>
    /// The dialog of the session-finalization prompt (RemoteAssistanceSessionFinalizationPromptViewModel); its content comes from the view model's title, text and commands.
    /// </summary>
    public partial class RemoteAssistanceSessionFinalizationPromptView : PhoenixDialogBase
    {
        public RemoteAssistanceSessionFinalizationPromptView()
        {
            InitializeComponent();
        }
    }
}
