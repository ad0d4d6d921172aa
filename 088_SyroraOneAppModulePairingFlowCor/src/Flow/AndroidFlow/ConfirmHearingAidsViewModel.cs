/*
 * Shows the hearing instruments detected earlier in the pairing flow and lets the user accept or
 * reject them. On navigation it fills the name, model and per-side detection flags from the
 * detected group. Each command writes a choice into the shared routing context and then asks the
 * routing strategy to advance.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;

public sealed class ConfirmHearingAidsViewModel : OneAppViewModel, INavigationAware
{
	private readonly InstrumentsGroup instrumentsGroup;
	private readonly IRoutingStrategy routingStrategy;

	public ConfirmHearingAidsViewModel(IRoutingStrategy routingStrategy)
	{
		NameOfHA = string.Empty;
		ModelOfHA = string.Empty;
		// The group reference is read once here, so OnNavigatedTo uses whatever group the context
		// held at construction.
		instrumentsGroup = routingStrategy.Context.DetectedInstruments;
		this.routingStrategy = routingStrategy;
		OnAgreeCommand = ReactiveCommand.CreateFromTask(OnAgreeCommandExecuting).WithExecutionBlocker(this);
		OnDisagreeCommand = ReactiveCommand.CreateFromTask(OnDisagreeCommandExecuting).WithExecutionBlocker(this);
	}

	public ICommand OnAgreeCommand { get; }

	public ICommand OnDisagreeCommand { get; }

	[Reactive]
	public string NameOfHA { get; private set; }

	[Reactive]
	public string ModelOfHA { get; private set; }

	[Reactive]
	public bool? IsLeftHearingInstrumentDetected { get; private set; }

	[Reactive]
	public bool? IsRightHearingInstrumentDetected { get; private set; }

	public void OnNavigatedTo()
	{
		// The left side wins for the shown name and model; if neither side is present, both stay
		// empty.
		if (instrumentsGroup.Left != null)
		{
			NameOfHA = instrumentsGroup.Left.Name;
			ModelOfHA = instrumentsGroup.Left.Model;
		}
		else if (instrumentsGroup.Right != null)
		{
			NameOfHA = instrumentsGroup.Right.Name;
			ModelOfHA = instrumentsGroup.Right.Model;
		}

		// Three states: true when this side was found, false when it is missing but the other side
		// reports a companion, and null otherwise. For example, if Left has a companion and Right
		// is absent, Left is true and Right is false.
		IsLeftHearingInstrumentDetected = instrumentsGroup.Left == null
			? ((instrumentsGroup.Right?.HasCompanion() ?? false) ? false : null)
			: true;
		IsRightHearingInstrumentDetected = instrumentsGroup.Right == null
			? ((instrumentsGroup.Left?.HasCompanion() ?? false) ? false : null)
			: true;
	}

	private async Task OnAgreeCommandExecuting()
	{
		// Accepting makes the detected group the selection before advancing.
		routingStrategy.Context.SelectedInstruments = instrumentsGroup;

		await routingStrategy.GoNextAsync();
	}

	private async Task OnDisagreeCommandExecuting()
	{
		// Rejecting clears the companion-not-found confirmation in the shared context before
		// advancing.
		routingStrategy.Context.IsCompanionNotFoundConfirmed = false;
		await routingStrategy.GoNextAsync();
	}
}
