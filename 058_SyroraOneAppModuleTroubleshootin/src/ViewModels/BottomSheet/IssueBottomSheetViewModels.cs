/*
 * Bottom sheets that announce an issue share one base, which binds show-solutions to the issue's
 * group page and close to ending the run. Each subclass only fixes its issue group.
 */
using System.Windows.Input;
using ReactiveUI;
using Syrora.OneApp.Module.Troubleshooting.Core.Models;
using Syrora.OneApp.Module.Troubleshooting.Core.Navigation;

namespace Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.BottomSheet;

/// <summary>
/// A sheet telling of an issue: "show solutions" opens the issue's solutions, closing ends the troubleshooting.
/// </summary>
public abstract class IssueBottomSheetViewModel : ReactiveObject
{
    protected IssueBottomSheetViewModel(ITroubleshootingFlow flow, TroubleshootingSolutionsGroup issue)
    {
        // The flow counts the group page push, so back from that page returns toward this sheet.
        ShowSolutionsCommand = ReactiveCommand.CreateFromTask(() => flow.GoToGroupAsync(issue));
        // Close ends the whole run with the caller's no-action notification, not just this sheet.
        CloseCommand = ReactiveCommand.CreateFromTask(flow.GoBackToAsync);
    }

    public ICommand ShowSolutionsCommand { get; }

    public ICommand CloseCommand { get; }
}

public sealed class RepetitiveDisconnectionsBottomSheetViewModel : IssueBottomSheetViewModel
{
    public RepetitiveDisconnectionsBottomSheetViewModel(ITroubleshootingFlow flow)
        : base(flow, TroubleshootingSolutionsGroup.RepeatingStreamingBreaks) { }
}

public sealed class OneHearingAidDisconnectedBottomSheetViewModel : IssueBottomSheetViewModel
{
    public OneHearingAidDisconnectedBottomSheetViewModel(ITroubleshootingFlow flow)
        : base(flow, TroubleshootingSolutionsGroup.OneHearingAidDisconnectedFromTheApp) { }
}
