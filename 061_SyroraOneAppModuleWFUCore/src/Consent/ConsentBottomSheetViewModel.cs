/*
 * Exposes two bottom-sheet commands that hand control back to the consent flow. One steps back,
 * and the other closes the flow with consent recorded as not granted.
 */
using System.Reactive;
using System.Windows.Input;
using ReactiveUI;

namespace Syrora.OneApp.Module.WFU.Core.Consent;

public class ConsentBottomSheetViewModel : ReactiveObject
{
    public ConsentBottomSheetViewModel(IConsentFlow consentFlow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(consentFlow.GoBackAsync);
        LeaveTheUpdateCommand = ReactiveCommand.CreateFromTask(() => consentFlow.CloseAsync(ConsentDecision.NotGranted));
    }

    public ICommand GoBackCommand { get; }

    public ICommand LeaveTheUpdateCommand { get; }
}
