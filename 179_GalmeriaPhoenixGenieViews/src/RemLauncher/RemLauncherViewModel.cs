/*
 * REM launcher view model that supplies the dialogs its base class shows when launching an
 * external REM system fails because the system is not supported, is already running, or hits an
 * error. Each dialog goes through the confirmation service's modal builder, and a feature toggle
 * decides the form of the error dialog.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Launcher;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.RemModuleLauncher;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;

namespace Galmeria.Phoenix.GenieViews.RemLauncher
{
	[Export(typeof(RemLauncherViewModel), IsSingleton = false)]
	// ReSharper disable once ClassWithVirtualMembersNeverInherited.Global
	public class RemLauncherViewModel : RemModuleLauncherViewModelBase
	{
		/// <summary>
		/// Resolved only when a dialog is shown; the base class receives every other dependency.
		/// </summary>
		private readonly Lazy<IConfirmationService> confirmationService;

		[ImportingConstructor]
		public RemLauncherViewModel(
			Lazy<IFittingSupport> fittingSupport,
			IViewModelSupport viewModelSupport,
			Lazy<IRemSystemLauncher> remSystemLauncher,
			Lazy<IConfirmationService> confirmationService,
			Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager,
			Lazy<IOfficeSystemManager> officeSystemManager,
			Lazy<IAutoFitPreferencePathProvider> preferencePathProvider,
			Lazy<IKnowConnectedSides> connectedSidesInfo,
			Lazy<IAutoFitModuleResolver> moduleResolver, Lazy<ITinnitusSupport> tinnitusSupport,
			Lazy<IProgramInfoProvider> programInfoProvider,
			Lazy<IProgramManager> programManager,
			Lazy<IBatteryManager> batteryManager)
			: base(fittingSupport, viewModelSupport, remSystemLauncher, autoFitPreferenceManager, officeSystemManager, preferencePathProvider, connectedSidesInfo, moduleResolver, tinnitusSupport, programInfoProvider, programManager, batteryManager)
		{
			this.confirmationService = confirmationService;
		}

		/// <summary>
		/// Shows a modal with the not-supported title and message keys and a single Ok command
		/// whose action is empty.
		/// </summary>
		public override void ShowNotSupportedDialog()
		{
			confirmationService.Value.Builder()
				.WithTitleAndContentKeys("String.RemLaunch.Confirmation.CommunicationError.Message.NotSupported.Title",
					"String.RemLaunch.Confirmation.CommunicationError.Message.NotSupported")
				.WithCommands(new System.Collections.Generic.Dictionary<string, Action>() { { "Ok", () => { } } })
				.ShowModal();
		}

		/// <summary>
		/// Same shape as ShowNotSupportedDialog, using the already-running keys.
		/// </summary>
		public override void ShowAlreadyRunningDialog()
		{
			confirmationService.Value.Builder()
				.WithTitleAndContentKeys("String.RemLaunch.Confirmation.CommunicationError.Message.AlreadyRunning.Title",
					"String.RemLaunch.Confirmation.CommunicationError.Message.AlreadyRunning")
				.WithCommands(new System.Collections.Generic.Dictionary<string, Action>() { { "Ok", () => { } } })
				.ShowModal();
		}

		public override void ShowErrorDialog()
		{
			// With the toggle on, the builder makes a bold error-severity dialog with a primary Ok
			// from keys; otherwise it shows the registered ExternalModuleErrorDialogView as the
			// confirmation view.
			if (IsFeatureEnabled(FeatureName.NewLinkProtocolStructure))
			{
				confirmationService.Value.Builder()
					.WithTitleAndContentKeys("String.RemLaunch.Confirmation.CommunicationError.Message.Error.Title",
						"String.RemLaunch.CommunicationError.Message")
					.WithSeverity(Severity.ErrorBold)
					.WithPrimaryOk()
					.ShowModal();
			}
			else
			{
				// This name must match the one ExternalModuleErrorDialogModule registers in the
				// modal dialog region.
				confirmationService.Value.Builder().UseConfirmationView("ExternalModuleErrorDialogView").ShowModal();
			}
		}
	}
}
