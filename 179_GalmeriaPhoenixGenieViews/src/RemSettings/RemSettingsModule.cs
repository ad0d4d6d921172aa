/*
 * Acts as an abstract base for REM settings modules: derived modules supply three view flags and
 * may replace the disconnected-instruments message key. Initialize picks the new or old view and
 * view model by the fitting-engine feature toggle. Both are registered under the same view name
 * and region, and the derived flags are copied onto whichever view model is created. It then runs
 * base initialization and registers a command that shows the continue warning. The warning
 * overrides show modal dialogs through the confirmation service, and the disconnected one uses the
 * builder API or the older RequestConfirmation call according to the same toggle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Launcher;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.RemSettings;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.Core;
// using Galmeria.Phoenix.Core.Extensions;

namespace Galmeria.Phoenix.GenieViews.RemSettings
{
    public abstract class RemSettingsModule : RemSettingsModuleBase
    {
        /// <summary>
        /// Lazy, so the confirmation service is resolved only when the first dialog is shown.
        /// </summary>
        private readonly Lazy<IConfirmationService> confirmationService;

        protected RemSettingsModule(
            IModuleSupport moduleSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IKnowConnectedSides> knowConnectedSides,
            Lazy<IRemSystemLauncher> remSystemLauncher,
            Lazy<IConfirmationService> confirmationService)
            : base(moduleSupport, fittingSupport, remSystemLauncher, knowConnectedSides)
        {
            this.confirmationService = confirmationService;
        }

        /// <summary>
        /// Supplied by each derived module and pushed into the view model by the factory callbacks
        /// in Initialize.
        /// </summary>
        protected abstract bool ShowAdaptationManager { get; }
        protected abstract bool ShowRemLauncherView { get; }
        protected abstract bool UseNotificationBanners { get; }

        /// <summary>
        /// Used by both dialog branches in ShowDisconnectedNotification, so an override changes the
        /// message whichever branch runs.
        /// </summary>
        protected virtual string DisconnectedInstrumentsMessage => "String.RemSettings.Warning.DisconnectedInstruments.Message";

        public override void Initialize()
        {
            // Both branches register under "RemSettingsView" in "MainRegion", so anything
            // resolving that name works whichever view the toggle selects.
            if (IsFeatureEnabled(FeatureName.Use_GenieNextClientLayer_And_SoftwareFittingEngine))
            {
                RegisterViewFactory<RemSettingsView, RemSettingsViewModel>("RemSettingsView", "MainRegion", vm =>
                {
                    vm.ShowAdaptationManager = ShowAdaptationManager;
                    vm.ShowRemLauncherView = ShowRemLauncherView;
                    vm.UseNotificationBanners = UseNotificationBanners;
                });
            }
            else
            {
                RegisterViewFactory<RemSettingsOldView, RemSettingsViewModelOld>("RemSettingsView", "MainRegion", vm =>
                {
                    vm.ShowAdaptationManager = ShowAdaptationManager;
                    vm.ShowRemLauncherView = ShowRemLauncherView;
                    vm.UseNotificationBanners = UseNotificationBanners;
                });
            }

            base.Initialize();

            // Its can-execute check always returns true, and callers reach it through the
            // "ShowContinueWithRemWarning" Id.
            this.RegisterCommand(new PhoenixCommand(_ => ShowContinueDialog(), _ => true) { Id = "ShowContinueWithRemWarning" });
        }

        protected override void ShowDisconnectedNotification()
        {
            // The dialog goes through BeginInvoke at Normal dispatcher priority instead of being
            // shown directly in this call.
            BeginInvoke(() =>
            {
                // The toggle is read when the queued action runs, not when it is queued.
                if (IsFeatureEnabled(FeatureName.Use_GenieNextClientLayer_And_SoftwareFittingEngine))
                {
                    confirmationService.Value.Builder()
                        .WithTitleAndContentKeys("String.RemSettings.Warning.DisconnectedInstruments.Title",
                            DisconnectedInstrumentsMessage)
                        .WithSeverity(Severity.Warning)
                        .WithPrimaryOk()
                        .ShowModal();
                }
                else
                {
                    // The single "Ok" command has an empty action, so the dialog only acknowledges
                    // the warning.
                    confirmationService.Value.RequestConfirmation(
                        commands: new Dictionary<string, Action> { { "Ok", () => { } } },
                        headerKey: "String.RemSettings.Warning.DisconnectedInstruments.Title",
                        contentKey: DisconnectedInstrumentsMessage,
                        severity: Severity.Warning,
                        isModal: true
                    );
                }
            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Unlike the disconnected notification, this dialog is shown directly without BeginInvoke,
        /// always through RequestConfirmation, and with Normal severity.
        /// </summary>
        protected override void ShowStoreDataError()
        {
            confirmationService.Value.RequestConfirmation(
                commands: new Dictionary<string, Action> { { "Ok", () => {} } },
                headerKey: "String.RemSettings.Warning.DataNotSaved.Message.Title",
                contentKey: "String.RemSettings.Warning.DataNotSaved.Message",
                severity: Severity.Normal,
                isModal: true
            );
        }

        /// <summary>
        /// "Yes" just closes the dialog and stays, while "No" runs the "To_BasicFitting" command.
        /// The null-conditional call means "No" does nothing if that command is not found.
        /// </summary>
        private void ShowContinueDialog()
        {
            confirmationService.Value.RequestConfirmation(
                commands: new Dictionary<string, Action>
                {
                    { "Yes", () => { } },
                    { "No", () => GetCommand("To_BasicFitting")?.Execute(null) }
                },
                headerKey: "String.Confirmation.Title.Warning",
                contentKey: "String.RemSettings.Confirmation.Continue.Message",
                severity: Severity.Attention,
                isModal: true
            );
        }
    }
}
