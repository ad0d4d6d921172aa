/*
 * Chooses which external measurement module the auto-fit session uses, storing the result in
 * SelectedRemModule or raising SimulationModeRequested. ResolveModuleName registers a command that
 * can set the selection later. It then decides from the office's module list and the stored
 * module-name preference. Commands registered this way are kept so that Cleanup can unregister
 * them from the command catalog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
	[Export(new System.Type[] { typeof(IAutoFitModuleResolver) }, IsSingleton = false)]
	public class AutoFitModuleResolver : IAutoFitModuleResolver
	{
		private readonly System.Lazy<IOfficeSystemManager> officeSystemManager;

		private readonly System.Lazy<IConfirmationService> confirmationService;

		private readonly System.Lazy<ICommandCatalog> commandCatalog;

		private readonly System.Lazy<IAutoFitPreferenceManager> preferenceManager;

		// Collects every command this instance registers, so Cleanup can unregister them.
		private readonly List<IPhoenixCommand> registeredCommand = new List<IPhoenixCommand>();

		public RemModuleConfiguration SelectedRemModule { get; private set; }

		// Starts with an empty handler, so the event can be raised without a null check even when
		// nothing is subscribed.
		public event System.EventHandler SimulationModeRequested = delegate
		{
		};

		[ImportingConstructor]
		public AutoFitModuleResolver(System.Lazy<IOfficeSystemManager> officeSystemManager, System.Lazy<IConfirmationService> confirmationService, System.Lazy<ICommandCatalog> commandCatalog, System.Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager)
		{
			this.officeSystemManager = officeSystemManager;
			this.confirmationService = confirmationService;
			this.commandCatalog = commandCatalog;
			preferenceManager = autoFitPreferenceManager;
		}

		public void Cleanup()
		{
			registeredCommand.ForEach(delegate(IPhoenixCommand c)
			{
				commandCatalog.Value.UnregisterCommand(c);
			});
		}

		// If the preferred module is "VerifitLink", the method returns before registering
		// anything, and SelectedRemModule stays unchanged. Otherwise the outcome is chosen in this
		// order. A preferred name present in the list selects that module. An empty list requests
		// simulation mode. A single module is selected directly. Two or more modules open the
		// selection view.
		public void ResolveModuleName(OfficeConnectionKey officeConnection, string setModuleId, string cancelModuleSelectionId, bool isStandalone)
		{
			string preferenceModuleName = preferenceManager.Value.GetModuleName();
			if (preferenceModuleName == "VerifitLink")
			{
				return;
			}
			// The command registered under setModuleId sets SelectedRemModule from whichever
			// descriptor it is executed with. It stays registered until Cleanup.
			UICommand<OfficeModuleDescriptor> uICommand = new UICommand<OfficeModuleDescriptor>(delegate(OfficeModuleDescriptor moduleDescriptor)
			{
				SelectedRemModule = CreateRemModuleDescription(moduleDescriptor, isStandalone);
			})
			{
				Id = setModuleId
			};
			commandCatalog.Value.RegisterCommand(uICommand);
			registeredCommand.Add(uICommand);
			List<OfficeModuleDescriptor> list = officeSystemManager.Value.GetModuleList(officeConnection, OfficeModuleType.ExternalMeasurement).ToList();
			if (list.Exists((OfficeModuleDescriptor m) => m.ModuleName.Equals(preferenceModuleName)))
			{
				OfficeModuleDescriptor moduleDescriptor2 = list.First((OfficeModuleDescriptor m) => m.ModuleName == preferenceModuleName);
				SelectedRemModule = CreateRemModuleDescription(moduleDescriptor2, isStandalone);
			}
			else if (!list.Any())
			{
				this.SimulationModeRequested(this, EventArgs.Empty);
			}
			else if (list.Count == 1)
			{
				OfficeModuleDescriptor moduleDescriptor3 = list.Single();
				SelectedRemModule = CreateRemModuleDescription(moduleDescriptor3, isStandalone);
			}
			else
			{
				// The only callback given to the selection view is cancel. It requests simulation
				// mode and clears any earlier selection.
				Dictionary<string, System.Action> callbacks = new Dictionary<string, System.Action>
				{
					{
						cancelModuleSelectionId,
						delegate
						{
							this.SimulationModeRequested(this, EventArgs.Empty);
							SelectedRemModule = null;
						}
					}
				};
				confirmationService.Value.RequestConfirmation("AutoFitRemModuleSelectionView", callbacks); // allowEnlargement: true dropped (no confirmation service or builder has an enlargement option)
			}
		}

		// MaxSPL is read from preferences at the moment of selection, so a later preference change
		// does not alter an existing configuration.
		private RemModuleConfiguration CreateRemModuleDescription(OfficeModuleDescriptor moduleDescriptor, bool isStandalone)
		{
			return new RemModuleConfiguration
			{
				ModuleName = moduleDescriptor.ModuleName,
				ModuleId = moduleDescriptor.ModuleId,
				MaxSPL = preferenceManager.Value.GetMaxSPL(),
				IsStandalone = isStandalone
			};
		}
	}
}
