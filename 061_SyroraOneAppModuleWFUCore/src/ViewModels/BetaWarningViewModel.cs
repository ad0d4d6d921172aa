using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using ReactiveUI;

namespace Syrora.OneApp.Module.WFU.Core.ViewModels;

/// <summary>
/// ViewModel for showing a warning about beta version module
/// </summary>
public class BetaWarningViewModel : ReactiveObject, IContainBackButton
{
    /// <summary>
    /// The command for going back.
    /// </summary>
    public ICommand GoBackCommand { get; }


    /// <summary>
    /// The command for continuing.
    /// </summary>
    public ICommand ContinueCommand { get; }

    /// <summary>
    /// Continue moves to the next step and back returns, with no extra state set on the flow
    /// context.
    /// </summary>
    public BetaWarningViewModel(IWfuFlow wfuflow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(wfuflow.GoBackAsync);
        ContinueCommand = ReactiveCommand.CreateFromTask(wfuflow.GoNextAsync);
    }
}
