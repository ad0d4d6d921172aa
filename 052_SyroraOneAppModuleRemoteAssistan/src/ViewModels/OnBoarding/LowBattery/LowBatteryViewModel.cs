/*
 * Shows battery instructions chosen by the LowBatteryState passed in on navigation, and lets the
 * user go back or continue through the before-the-visit flow. HandleInputParameter copies each
 * flag to its own visibility property, with the device flag driving the mobile instructions.
 * Because the flags are independent, all three sets of instructions can show at once.
 */
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels.OnBoarding.LowBattery;

public class LowBatteryViewModel: ReactiveObject, IContainBackButton, INavigationAware<LowBatteryState>
{
    public LowBatteryViewModel(IBeforeTheVisitFlow flow)
    {
        // Both commands are synchronous ReactiveCommands whose result is the Task returned by the
        // flow. No execution blocker is attached to either.
        GoBackCommand = ReactiveCommand.Create<Task>(flow.GoBackAsync);
        ContinueCommand = ReactiveCommand.Create<Task>(() => flow.GoNextAsync());
    }
    
    public ICommand GoBackCommand { get; }
    public ICommand ContinueCommand { get; }

    [Reactive]
    public bool MobileInstructionsVisible { get; private set; }
    [Reactive]
    public bool RechargeableInstructionsVisible { get; private set; }
    [Reactive]
    public bool DisposableInstructionsVisible { get; private set; }

    public void HandleInputParameter(LowBatteryState param)
    {
        MobileInstructionsVisible = param.LowDevice;
        RechargeableInstructionsVisible = param.LowRechargeable;
        DisposableInstructionsVisible = param.LowDisposable;
    }
}
