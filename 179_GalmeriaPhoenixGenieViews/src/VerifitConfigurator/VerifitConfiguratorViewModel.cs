/*
 * Supplies the device-specific steps that the base configurator calls. It reads the device address
 * and maximum SPL from preferences and runs a waiting entertainment through a shared flag object.
 * It also shows success and error confirmations with localized text. Error dialogs are posted
 * through BeginInvoke rather than shown during the call.
 */
namespace Galmeria.Phoenix.GenieViews.VerifitConfigurator
{
    using System;
    using System.Collections.Generic;
    using Application.ApplicationCore;
    using CommonUI;
    using CommonUI.Support;
    using CommonUI.Support.Entertainment;
    using CommonUI.Preferences;
    using Configuration.FeatureToggles;
    using Composition;
    using CommonUI.Support.AutoFit;
    using CommonUI.Support.VerifitConfigurator;
    using CommonUI.Support.Verifit;
    using Verifit;
    using BusinessLogic.ExternalMeasurementManager.Verifit;

    [Export(typeof(VerifitConfiguratorViewModel))]
    public class VerifitConfiguratorViewModel : VerifitConfiguratorViewModelBase
    {
        private readonly Lazy<IPreferenceManager> preferenceManager;
        /// <summary>
        /// Created once in the constructor and reused for every attempt. ShowConnectingDialog hands
        /// it to the entertainment command and CloseConnectingDialog sets its flag, so both must
        /// act on this same instance.
        /// </summary>
        private readonly ShouldManuallyCloseEntertainment shouldCloseEntertainment;
        private readonly Lazy<IConfirmationService> confirmationService;

        [ImportingConstructor]
        public VerifitConfiguratorViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager,
            Lazy<IAutoFitPreferencePathProvider> autoFitPreferencePathProvider,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            Lazy<IConfirmationService> confirmationService,
            Lazy<BusinessLogic.ExternalMeasurementManager.Verifit.IClfsManager> clfsManager,
            Lazy<IUsageLoggingCommon> usageLogger,
            Lazy<IPreferenceManager> preferenceManager,
            ShouldManuallyCloseEntertainment.Factory shouldCloseEntertainmentFactory)
        : base(viewModelSupport, autoFitPreferenceManager, autoFitPreferencePathProvider, connectedSidesInfo, clfsManager, usageLogger)
        {
            this.preferenceManager = preferenceManager;
            this.shouldCloseEntertainment = shouldCloseEntertainmentFactory();
            this.confirmationService = confirmationService;
        }

        public override void Initialize()
        {
            // Base setup runs first; only after it is the entertainment told to show a wait
            // indicator.
            base.Initialize();
            this.shouldCloseEntertainment.UseWaitIndicator = true;
        }

        protected override string GetDeviceAddress()
        {
            // The address-type preference decides which preference is read: IP selects the IP
            // address path, and any other value selects the hostname path.
            var addressType = this.preferenceManager.Value.GetPreference<NetworkAddressType>(VerifitSupport.VerifitAddressTypePreferencePath);
            return this.preferenceManager.Value.GetPreference<string>(addressType == NetworkAddressType.IP
                ? VerifitSupport.VerifitIpAddressPreferencePath
                : VerifitSupport.VerifitHostnamePreferencePath);
        }

        protected override int GetMaxSPL()
        {
            return this.preferenceManager.Value.GetPreference<int>(VerifitSupport.MaxSPLPreferencePath);
        }

        protected override void ShowConnectingDialog()
        {
            // Reset before opening, because the shared object is still true from the previous
            // CloseConnectingDialog.
            this.shouldCloseEntertainment.ShouldClose = false;
            this.ExecuteCommand("OpenVerifitCommunicatingEntertainment", this.shouldCloseEntertainment);
        }

        protected override void CloseConnectingDialog()
        {
            // Closing works only by setting the flag on the object handed to the entertainment
            // command; nothing else is called here.
            this.shouldCloseEntertainment.ShouldClose = true;
        }

        protected override void ShowSuccessDialog()
        {
            this.confirmationService.Value.RequestConfirmation(new Dictionary<string, Action>
            {
                { "Close", () => { } }
            }, "String.VerifitConfigurator.Confirmation.Success.Title", "String.VerifitConfigurator.Confirmation.Success.Message", Severity.Info);
        }

        protected override string GetErrorMessage(DeviceErrorInfo errorInfo)
        {
            // The key ends with the error type's string form, so an error type named Timeout would
            // give String.Verifit.Confirmation.Error.Message.Timeout.
            return this.GetLocalizedString($"{"String.Verifit.Confirmation.Error.Message."}{errorInfo.DeviceErrorType}");
        }

        protected override string GetUnknownErrorMessage(DeviceErrorInfo errorInfo)
        {
            // The localized format string receives the type-based message as argument 0 and the
            // device's details text as argument 1.
            return string.Format(this.GetLocalizedString("String.Verifit.Confirmation.Error.Message.Format(ErrorMessage.Details)"), this.GetErrorMessage(errorInfo), errorInfo.DetailsMessage);
        }

        protected override void ShowVerifitNetworkErrorDialog(Dictionary<string, Action> commands)
        {
            // Posting through BeginInvoke means the dialog is requested after this method returns,
            // not during it.
            this.BeginInvoke(() =>
            {
                this.confirmationService.Value.RequestConfirmation("VerifitNetworkErrorDialogView", commands, Severity.Error, true);
            });
        }

        protected override string GetErrorDialogTitle(DeviceErrorInfo errorInfo)
        {
            return this.GetLocalizedString($"{"String.Verifit.Confirmation.Error.Title."}{errorInfo.DeviceErrorType}");
        }

        protected override void ShowErrorDialog(string title, string message, DeviceErrorInfo deviceErrorInfo)
        {
            this.BeginInvoke(() =>
            {
                // The feature is checked when the posted action runs. When enabled, the builder
                // shows commands from GetErrorCommands; otherwise the older call shows the actions
                // from GetErrorActions.
                if (IsFeatureEnabled(FeatureName.VerifitAs200SD))
                {
                    this.confirmationService.Value.Builder()
                    .WithTitleAndContent(() => title, () => message)
                    .WithSeverity(Severity.Error)
                    .WithCommands(this.GetErrorCommands(deviceErrorInfo))
                    .ShowModal();
                }
                else
                {
                    this.confirmationService.Value.RequestConfirmation(this.GetErrorActions(deviceErrorInfo), () => title, () => message, Severity.Error, true);
                }
            });
        }
    }
}
