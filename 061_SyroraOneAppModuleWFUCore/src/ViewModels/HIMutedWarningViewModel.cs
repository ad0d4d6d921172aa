using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
// using Syrora.OneApp.Lib.UI.Core.ViewModels.Dialogs; (no such namespace; nothing used from it)
using Syrora.OneApp.Module.WFU.Core.Navigation;
using Syrora.OneApp.Module.WFU.Core.Navigation.Context;
using ReactiveUI;

namespace Syrora.OneApp.Module.WFU.Core.ViewModels;

/// <summary>
/// ViewModel for showing a warning about muted hearing aids
/// </summary>
public class HIMutedWarningViewModel : ReactiveObject, IContainBackButton
{
    private readonly IWfuFlow _wfuFlow;

    /// <summary>
    /// The command for going back.
    /// </summary>
    public ICommand GoBackCommand { get; }


    /// <summary>
    /// The command for continuing.
    /// </summary>
    public ICommand CompleteTheUpdateCommand { get; }


    /// <summary>
    /// The command for leaving the update.
    /// </summary>
    public ICommand LeaveTheUpdateCommand { get; }
    
    /// <summary>
    /// To know what update result was being updated
    /// </summary>
    public UpdateResult? UpdateResult { get; }
    
    /// <summary>
    /// Completing moves forward in the flow, while leaving sets the abandon flag first, so the same
    /// back navigation ends the update.
    /// </summary>
    public HIMutedWarningViewModel(IWfuFlow wfuFlow)
    {
        _wfuFlow = wfuFlow;
        GoBackCommand = ReactiveCommand.CreateFromTask(_wfuFlow.GoBackAsync);
        CompleteTheUpdateCommand = ReactiveCommand.CreateFromTask(_wfuFlow.GoNextAsync);
        LeaveTheUpdateCommand = ReactiveCommand.CreateFromTask(LeaveTheUpdate);
        // Read once at construction, so later changes to the context result are not reflected
        // here.
        UpdateResult = _wfuFlow.Context.Result;
    }
    /// <summary>
    /// Leaves the update.
    /// </summary>
    private Task LeaveTheUpdate()
    {
        // Must be set before GoBackAsync so the flow reads the abandon request during navigation.
        _wfuFlow.Context.AbandonRequested = true;
        return _wfuFlow.GoBackAsync();
    }
}
