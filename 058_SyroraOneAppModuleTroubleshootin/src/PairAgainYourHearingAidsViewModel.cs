/*
 * Backs a troubleshooting screen with two commands, one returning through the troubleshooting flow
 * and one opening the device's Bluetooth or default settings page, plus an alert bar built once in
 * the constructor.
 */
using System.Reactive;
using System.Windows.Input;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using System.Reactive.Concurrency;
using Syrora.OneApp.Module.Troubleshooting.Core.Navigation;
using ReactiveUI;

namespace Syrora.OneApp.Module.Troubleshooting.Core.ViewModels
{
    public class PairAgainYourHearingAidsViewModel : ReactiveObject, IContainBackButton, IContainAlertBar
    {
        public PairAgainYourHearingAidsViewModel(ITroubleshootingFlow troubleshootingFlow,
            IDeviceSettingsLauncher deviceSettingsLauncher,
            IAlertBarViewModelBuilder alertBarViewModelBuilder)
        {
            // The asynchronous return runs when the command executes and finishes when its task
            // completes.
            GoBackCommand = ReactiveCommand.CreateFromTask(troubleshootingFlow.GoBackToAsync);
            // Runs synchronously on each execution.
            GoToSettingsCommand = ReactiveCommand.Create(deviceSettingsLauncher.OpenBluetoothOrDefaultPage);
            // Built once, so bindings see one alert bar instance for this view model's lifetime.
            AlertBarViewModel = alertBarViewModelBuilder.Build();
        }

        public ICommand GoBackCommand { get; }
        public ICommand GoToSettingsCommand { get; }
        public IAlertBarViewModel AlertBarViewModel { get; }
    }
}
