using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;

/// <summary>
/// The professional's connection is lost: the wearer waits, and outside the in-situ exam may end
/// the visit.
/// </summary>
public class HcpOfflineViewModel : ReactiveObject, INavigationAware<bool>
{
    public HcpOfflineViewModel(IVisitFlow visitFlow)
    {
        EndVisitCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            await visitFlow.ClosePopupAsync();
            await visitFlow.GoNextAsync();
        });
    }

    [Reactive] public bool InSituMode { get; private set; }

    /// <summary>
    /// During the in-situ exam the hearing aids must be restarted first, so ending is not offered.
    /// </summary>
    [Reactive] public bool EndVisitVisible { get; private set; }

    public ICommand EndVisitCommand { get; }

    /// <param name="param">Whether the in-situ exam runs.</param>
    public void HandleInputParameter(bool param)
    {
        InSituMode = param;
        EndVisitVisible = !param;
    }
}
