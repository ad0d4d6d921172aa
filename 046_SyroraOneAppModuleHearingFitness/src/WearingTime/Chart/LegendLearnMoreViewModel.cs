/*
 * Chart legend explanation view model whose back command starts as an error log and is replaced
 * once navigation passes in the back action.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart;

/// <summary>
/// The chart legend explained; its back behaviour is supplied by the navigating caller as a Func&lt;Task&gt;.
/// </summary>
public class LegendLearnMoreViewModel : OneAppViewModel, INavigationAware<Func<Task>>, IContainBackButton
{
    public LegendLearnMoreViewModel(IAppLogger<LegendLearnMoreViewModel> logger)
    {
        // Placeholder: a back tap before HandleInputParameter runs only logs and stays on the
        // screen.
        GoBackCommand = ReactiveCommand.Create(() => { logger.Error("Cannot go back. Please use navigation aware!"); });
    }

    [Reactive]
    public ICommand GoBackCommand { get; private set; }

    public void HandleInputParameter(Func<Task> param)
    {
        // The property is [Reactive], so assigning a new command raises a change notification and
        // a view bound to the old command rebinds to this one.
        GoBackCommand = ReactiveCommand
            .CreateFromTask(param)
            .WithExecutionBlocker(this);
    }
}
