/*
 * View model contract with a back command that is enabled unless overridden.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace Syrora.OneApp.Lib.UI.Core.ViewModels;

public interface IContainBackButton : INotifyPropertyChanged
{
    ICommand GoBackCommand { get; }

    bool IsGoBackEnabled => true;
}
