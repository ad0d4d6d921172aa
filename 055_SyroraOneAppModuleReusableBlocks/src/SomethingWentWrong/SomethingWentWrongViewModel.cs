/*
 * Gives the page a back command that calls the flow's CloseAsync, which both leaves the page and
 * notifies whoever started the flow.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.SomethingWentWrong;

public sealed class SomethingWentWrongViewModel : ReactiveObject, IContainBackButton
{
    public SomethingWentWrongViewModel(ISomethingWentWrongFlow somethingWentWrongFlow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(somethingWentWrongFlow.CloseAsync);
    }

    public ICommand GoBackCommand { get; }
}
