/*
 * Hosts the firmware upgrade dialog as panels loaded by view name and coordinates closing across
 * them. Initialize publishes a lockable event with the Remove action, runs base initialization,
 * subscribes to every panel view model's property changes and starts device detection;
 * CleanupAfterClosing publishes the matching Add event. Panel busy changes drive the Close command
 * and IsReadOnly, and instrument detection changes refresh the Update command. Closing may ask for
 * confirmation, then stops detection and notifies each firmware upgrade panel inside an event
 * lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.DeviceFirmwareUpgrade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpgrade
{
	[Export(typeof(FirmwareUpgradeHostViewModel))]
	public class FirmwareUpgradeHostViewModel : ViewCollectionViewModelBase
	{
		private readonly Lazy<IConfirmationService> confirmationService;
		private readonly Lazy<IDeviceFirmwareUpgradeDetectionSupport> deviceFirmwareUpgradeDetectionSupport;
		private readonly Lazy<IFittingSupport> fittingSupport;
		private readonly Lazy<IEventAggregator> eventAggregator;

		/// <summary>
		/// Severity of the warning shown when closing before all devices are updated; nothing in
		/// this class assigns it.
		/// </summary>
		public Severity CloseSeverity;
		public UICommand CloseCommand { get; private set; }
		public UICommand UpdateCommand { get; set; }

		public string TotalEstimatedTimeFormatted
		{
			get
			{
				// Empty string when no panel is selected or the selected panel's view model is not
				// a DeviceFirmwareUpgradeViewModelBase.
				if (this.SelectedPanel?.ViewModel is DeviceFirmwareUpgradeViewModelBase viewModel)
				{
					return viewModel.TotalEstimatedTimeFormatted;
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Names of the panel views handed to LoadPanelsByName; defaults to an empty array rather
		/// than null.
		/// </summary>
		internal string[] PanelsViews { get; set; } = [];



		[ImportingConstructor]
		public FirmwareUpgradeHostViewModel(IViewModelSupport viewModelSupport,
			Lazy<IViewFactoryCatalog> viewFactoryCatalog,
			Lazy<IDeviceFirmwareUpgradeDetectionSupport> deviceFirmwareUpgradeDetectionSupport,
			Lazy<IConfirmationService> confirmationService,
			Lazy<IFittingSupport> fittingSupport) : base(viewFactoryCatalog, viewModelSupport)
		{
			this.deviceFirmwareUpgradeDetectionSupport = deviceFirmwareUpgradeDetectionSupport;
			this.confirmationService = confirmationService;
			this.fittingSupport = fittingSupport;
			eventAggregator = viewModelSupport.EventAggregator;
		}

		public bool IsReadOnly => IsBusy();

		public override void Initialize()
		{
			PublishEvent(new NoahOfficeLockableEvent
			{
				NoahEventAction = NoahEventAction.Remove
			});

			base.Initialize();

			// Subscribed after base initialization so the handlers attach to the panels present at
			// that point; UnsubscribeFromEvents detaches the same handler.
			foreach (IViewModel panelViewModels in GetPanelsViewModels())
			{
				panelViewModels.PropertyChanged += OnPanelViewModelPropertyChanged;
			}

			deviceFirmwareUpgradeDetectionSupport.Value.StartDetecting();
		}

		public override string HelpId => SettableHelpId;
		internal string SettableHelpId { get; set; }


		protected override IList<PhoenixViewBase> LoadPanels()
		{
			return LoadPanelsByName(PanelsViews);
		}

		protected override void AddCommands()
		{
			IPhoenixCommand applicationHelpCommand = GetCommand("OpenHelp");

			// HelpId is read when the command runs, so a SettableHelpId assigned later is still
			// used.
			var helpCommand = new UICommand(() => applicationHelpCommand.Execute(HelpId))
			{
				Id = "Help",
				LabelKey = "String.FirmwareUpgrade.Button.Help",
				Alignment = ButtonAlignment.Right
			};
			Commands.Add(helpCommand);

			CloseCommand = new UICommand(ExecuteClose, CanExecuteClose)
			{
				Id = "Cancel",
				LabelKey = "String.FirmwareUpgrade.Button.Close",
			};
			Commands.Add(CloseCommand);
		}

		protected override void UnsubscribeFromEvents()
		{
			base.UnsubscribeFromEvents();

			foreach (IViewModel panelViewModel in GetPanelsViewModels())
			{
				panelViewModel.PropertyChanged -= OnPanelViewModelPropertyChanged;
			}
		}

		public override void CleanupAfterClosing()
		{
			base.CleanupAfterClosing();

			PublishEvent(new NoahOfficeLockableEvent
			{
				NoahEventAction = NoahEventAction.Add
			});
		}

		public void RefreshTotalEstimatedTime()
		{
			RaisePropertyChanged(nameof(TotalEstimatedTimeFormatted), nameof(RefreshTotalEstimatedTime));
		}

		private void ExecuteClose()
		{
			LoggingExtensions.PerformanceAreasLogging?.OnFirmwareUpgradeWindowClosing();

			if (!ConfirmClosing())
			{
				// Only the Ok action sets result, so Cancel or any dismissal without Ok leaves it
				// false and aborts the close.
				bool result = false;
				confirmationService.Value.Builder()
					.WithTitleAndContentKeys("String.FirmwareUpgrade.Warning", "String.FirmwareUpgrade.NotAllDevicesUpdated")
					.WithCommands(new Dictionary<string, Action>
					{
						{ "Cancel", () => {} },
						{ "Ok", () => {result = true;} }
					})
					.MakePrimary("Ok")
					.WithSeverity(CloseSeverity)
					.ShowModal();

				if (!result)
				{
					return;
				}
			}

			// Checked after the optional confirmation, so a busy panel blocks closing even when
			// the user pressed Ok.
			if (CanExecuteClose())
			{
				deviceFirmwareUpgradeDetectionSupport.Value.StopDetecting();

				using (new NoahOfficeEventLock(fittingSupport.Value.SessionId, eventAggregator.Value))
				{
					// Materialized into an array before DialogResult is set, so the set of panels
					// notified is fixed at that point.
					IFirmwareUpgradeViewModel[] oldFirmwareUpgrade = GetPanelsViewModels().OfType<IFirmwareUpgradeViewModel>().ToArray();

					DialogResult = true;

					foreach (IFirmwareUpgradeViewModel singleOld in oldFirmwareUpgrade)
					{
						singleOld.OnDialogHostClosed();
					}
				}
			}
			else
			{
				confirmationService.Value.RequestConfirmation(new Dictionary<string, Action> { { "Ok", () => { } } },
					"String.FirmwareUpgrade.Warning",
					"String.FirmwareUpgrade.CannotClose",
					Severity.Red);
			}
		}

		private bool CanExecuteClose()
		{
			return !IsBusy();
		}

		private IEnumerable<IViewModel> GetPanelsViewModels()
		{
			// Panels without a view model are skipped, so callers never see null entries.
			return Panels.Select(panel => panel.ViewModel).Where(vm => vm != null);
		}

		private void OnPanelViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(DeviceFirmwareUpgradeViewModelBase.IsBusy))
			{
				// CloseCommand's can-execute depends on IsBusy, so its state is refreshed along
				// with IsReadOnly.
				CloseCommand.Refresh();
				RaisePropertyChanged(nameof(IsReadOnly), nameof(OnPanelViewModelPropertyChanged));
			}
			else if (e.PropertyName == nameof(DeviceFirmwareUpgradeViewModelBase.AnyInstrumentDetected))
			{
				// UpdateCommand is assigned from outside and may be null, hence the
				// null-conditional refresh.
				UpdateCommand?.Refresh();
			}
		}
	}
}
