using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.Application.RemoteAssistance.RemoteAssistancePrompt
{
    /// <summary>
    /// The dialog of the remote-assistance prompt (RemoteAssistancePromptViewModel); its content comes from the view model's title, text and commands.
    /// </summary>
    public partial class RemoteAssistancePromptView : PhoenixDialogBase
    {
        public RemoteAssistancePromptView()
        {
            InitializeComponent();
        }
    }
}
