/*
 * Provides a back command that only logs an error until navigation hands in the real back action.
 * HandleInputParameter then replaces the command with one that runs that action under this view
 * model's execution blocker.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.HearingFitness.Core.Features;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.HearingFitness.Core.Dashboard;

public class HearingFitnessLearnMoreViewModel : OneAppViewModel, INavigationAware<Func<Task>>, IContainBackButton
{
    public HearingFitnessLearnMoreViewModel(
        IAppLogger<HearingFitnessLearnMoreViewModel> logger,
        IHearingFitnessFeaturesTracker hearingFitnessFeaturesTracker)
    {
        GoBackCommand = ReactiveCommand.Create(() => { logger.Error("Cannot go back. Please use navigation aware!"); });
    }

    [Reactive]
    public ICommand GoBackCommand { get; private set; }

    /// <summary>
    /// Each call builds a fresh command, and the [Reactive] setter notifies bound views of the
    /// swap.
    /// </summary>
    public void HandleInputParameter(Func<Task> param)
    {
        GoBackCommand = ReactiveCommand
            .CreateFromTask(param)
            .WithExecutionBlocker(this);
    }
}
