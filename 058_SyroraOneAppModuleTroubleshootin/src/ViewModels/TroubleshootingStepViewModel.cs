using System.Windows.Input;
using ReactiveUI;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.Troubleshooting.Core.Navigation;

namespace Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

/// <summary>
/// A troubleshooting screen: going back returns to the previous troubleshooting page (from the first one the
/// troubleshooting closes).
/// </summary>
public abstract class TroubleshootingStepViewModel : ReactiveObject, IContainBackButton
{
    protected TroubleshootingStepViewModel(ITroubleshootingFlow flow)
    {
        Flow = flow;
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
    }

    public ICommand GoBackCommand { get; }

    protected ITroubleshootingFlow Flow { get; }
}
