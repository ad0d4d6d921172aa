/*
 * Exposes one command that, when executed, advances the visit flow by calling GoNextAsync with
 * false.
 */
using System.Windows.Input;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;

public class EndVisitViewModel : ReactiveObject
{
    public EndVisitViewModel(IVisitFlow visitFlow)
    {
        EndVisit = ReactiveCommand.CreateFromTask(() => visitFlow.GoNextAsync(false));
    }

    public ICommand EndVisit { get; }
}
