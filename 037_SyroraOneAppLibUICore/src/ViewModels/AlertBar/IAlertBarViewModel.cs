/*
 * Contracts for an alert bar view model that shows one priority message with an interaction
 * command, and for view models that hold one.
 */
using System.ComponentModel;
using System.Windows.Input;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

namespace Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;

public interface IAlertBarViewModel : INotifyPropertyChanged, IDisposable
{
    AppMessage PriorityAlert { get; }
    
    ICommand AlertInteraction { get; }
}

public interface IContainAlertBar
{
    IAlertBarViewModel AlertBarViewModel { get; }
}
