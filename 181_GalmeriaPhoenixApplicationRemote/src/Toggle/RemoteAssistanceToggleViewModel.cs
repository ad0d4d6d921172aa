/*
 * View model for the toggle view. It looks up the command registered under
 * "RemoteAssistanceMode.ExecuteToggle" and adds it to its command list with its own graphic key.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Toggle;

[Export(typeof(RemoteAssistanceToggleViewModel), IsSingleton = false)]
public class RemoteAssistanceToggleViewModel : PhoenixViewModelBase
{
    [ImportingConstructor]
    public RemoteAssistanceToggleViewModel(
        IViewModelSupport viewModelSupport) : base(viewModelSupport)
    {
    }

    public UICommand ToggleCommand { get; private set; }

    protected override void AddCommands()
    {
        base.AddCommands();
        // The "as" cast yields null if no command has that id or the command is not a UICommand;
        // in that case nothing is added and ToggleCommand stays null.
        ToggleCommand = GetCommand("RemoteAssistanceMode.ExecuteToggle") as UICommand;
        if (ToggleCommand != null)
        {
            Commands.Add(ToggleCommand);
            ToggleCommand.GraphicKey = "RemoteAssistance";
        }
    }
}
