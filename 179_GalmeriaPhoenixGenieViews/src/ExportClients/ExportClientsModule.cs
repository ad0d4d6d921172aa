/*
 * Menu and toolbar module offering export of all clients or only the selected ones. It mirrors the
 * current selection from ClientsSelectionChangedEvent and gates each command with condition
 * checks. Executing a command asks for a target file, stores the path, then activates a
 * mode-specific modal view whose view model receives the mode, the selection list and that path.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ExportClients
{
	[Export(typeof(IPhoenixModule), IsSingleton = true)]
	public class ExportClientsModule : MenuAndToolBarCommandModule
	{
		private readonly Lazy<IViewController> viewController;
		private readonly Lazy<IPreferenceManager> preferenceManager;
		private readonly Lazy<IExportClientSupport> exportClientSupport;
		private readonly IShowDialogService showDialogService;

		private readonly List<OfficeClientId> selectedClients = new List<OfficeClientId>();
		private const string ViewNameSuffix = "ClientDataView";
		private string filePath;

		[ImportingConstructor]
		public ExportClientsModule(Lazy<IViewController> viewController, Lazy<IMenuAndToolBarCommandManager> commandManager,
			Lazy<IPreferenceManager> preferenceManager, Lazy<IFittingSupport> fittingSupport,
			Lazy<ISelectionSupport> selectionSupport, Lazy<IExportClientSupport> exportClientSupport, IModuleSupport moduleSupport,
			IShowDialogService showDialogService,
			[Instance(IsOptional = true)] Lazy<ILogging<ExportClientsModule>> logging = null) : 
				base(viewController, commandManager, fittingSupport, selectionSupport, moduleSupport, logging?.Value)
		{
			this.viewController = viewController;
			this.preferenceManager = preferenceManager;
			this.exportClientSupport = exportClientSupport;
			this.showDialogService = showDialogService;
		}

		public override void Initialize()
		{
			SubscribeToEvent<ClientsSelectionChangedEvent>(OnClientsSelectionChanged);

			Register(ExportClientsMode.AllClients);
			Register(ExportClientsMode.SelectedClients);

			RegisterCommand(CreateCommand(ExportClientsMode.AllClients,
				"MenuAndToolBar.ExportClients.ExportAll"));
			RegisterCommand(CreateCommand(ExportClientsMode.SelectedClients,
				"MenuAndToolBar.ExportClients.ExportSelected"));
		}

		private IPhoenixCommand CreateCommand(ExportClientsMode mode, string commandId)
		{
			// The lambdas capture mode, and resource keys derive from the id, e.g.
			// "String.Command.MenuAndToolBar.ExportClients.ExportAll.Label".
			return new UICommand(() => Execute(mode), () => CanExport(mode, commandId))
			{
				Id = commandId,
				LabelKey = "String.Command." + commandId + ".Label",
				DescriptionKey = "String.Command." + commandId + ".Description"
			};
		}

		private bool CanExport(ExportClientsMode mode, string commandId)
		{
			// Checks run in order: the command itself, then HcpEditingClient must be false and
			// ClientsAvailable true; AllClients is then enabled, while SelectedClients also needs
			// HcpSelectedClients.
			if (!CanExecute(commandId)) return false;
			if (EvaluateCondition("HcpEditingClient")) return false;
			if (!EvaluateCondition("ClientsAvailable")) return false;
			if (mode == ExportClientsMode.AllClients) return true;
			return EvaluateCondition("HcpSelectedClients");
		}

		private void Execute(ExportClientsMode mode)
		{
			// The default file name key is built from the mode name, e.g.
			// "String.ExportClients.SelectedClients.DefaultFileName", and resolved through
			// GetString.
			var saveFileDialog = new SaveFileDialog
			{
				Title = exportClientSupport.Value.ExportClientsTitle(mode),
				Filter = exportClientSupport.Value.ExportFileFilter,
				FileName = $"String.ExportClients.{mode.ToString()}.DefaultFileName".GetString()
			};

			// Only a true dialog result stores the path and opens the view; the path is set first
			// because Configure hands filePath to the view model.
			if (showDialogService.ShowDialog(saveFileDialog).Value)
			{
				filePath = saveFileDialog.FileName;
				viewController.Value.ActivateView(mode.ToString() + ViewNameSuffix);
			}
		}

		private void Register(ExportClientsMode mode)
		{
			// The view name joins mode and suffix, e.g. AllClients gives
			// "AllClientsClientDataView", matching the name Execute activates.
			RegisterViewFactory<ExportClientsView, ExportClientsViewModel>(mode + ViewNameSuffix,
				"ModalDialogRegion", vm => Configure(vm, mode));
		}

		private void Configure(ExportClientsViewModel vm, ExportClientsMode mode)
		{
			vm.Configure(mode, selectedClients, filePath);
		}

		private void OnClientsSelectionChanged(ClientsSelectionChangedEvent e)
		{
			// The list is refilled in place rather than replaced, so the instance Configure passes
			// on stays the same; a null selection leaves it empty.
			selectedClients.Clear();
			if (e.SelectedClients != null)
			{
				selectedClients.AddRange(e.SelectedClients);
			}
		}
	}
}
