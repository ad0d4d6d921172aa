/*
 * Shows the solutions for one issue group, which arrives as the navigation parameter.
 * HandleInputParameter stores the group and asks the decorators for its TroubleshootingSolutions.
 * The two most likely entries are exposed as computed properties read through Solutions.
 * MoreOptionsExpanded is plain view state with change notification.
 */
using ReactiveUI;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Troubleshooting.Core.Models;
using Syrora.OneApp.Module.Troubleshooting.Core.Navigation;

namespace Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

/// <summary>
/// The solutions of one issue: the two most likely as numbered steps, the others in the expander.
/// </summary>
public sealed class TroubleshootingSolutionsGroupViewModel : TroubleshootingStepViewModel,
    INavigationAware<TroubleshootingSolutionsGroup>
{
    private readonly TroubleshootingSolutionDecorators _decorators;
    private TroubleshootingSolutionsGroup? _issueDescription;
    private TroubleshootingSolutions? _solutions;
    private bool _moreOptionsExpanded;

    public TroubleshootingSolutionsGroupViewModel(ITroubleshootingFlow flow, TroubleshootingSolutionDecorators decorators)
        : base(flow)
    {
        _decorators = decorators;
    }

    public TroubleshootingSolutionsGroup? IssueDescription
    {
        get => _issueDescription;
        private set => this.RaiseAndSetIfChanged(ref _issueDescription, value);
    }

    public TroubleshootingSolutions? Solutions
    {
        get => _solutions;
        private set
        {
            // MostLikelySolution and SecondMostLikelySolution are derived from Solutions and have
            // no setter, so their change events are raised here by hand. Without them, bound views
            // would keep showing the old entries.
            this.RaiseAndSetIfChanged(ref _solutions, value);
            this.RaisePropertyChanged(nameof(MostLikelySolution));
            this.RaisePropertyChanged(nameof(SecondMostLikelySolution));
        }
    }

    public TroubleshootingSolutionDecorator? MostLikelySolution => Solutions?.MostLikelySolution;

    public TroubleshootingSolutionDecorator? SecondMostLikelySolution => Solutions?.SecondMostLikelySolution;

    public bool MoreOptionsExpanded
    {
        get => _moreOptionsExpanded;
        set => this.RaiseAndSetIfChanged(ref _moreOptionsExpanded, value);
    }

    /// <summary>
    /// IssueDescription is set before Solutions. MoreOptionsExpanded is not touched, so it keeps
    /// its current value.
    /// </summary>
    public void HandleInputParameter(TroubleshootingSolutionsGroup param)
    {
        IssueDescription = param;
        Solutions = _decorators.For(param);
    }
}
