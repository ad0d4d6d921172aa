using System;
using System.Linq;

using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// An specialized command for a medium.
    /// </summary>
    public class CommunicationMediumCommand : UICommand
    {
        /// <summary>
        /// Gets the details.
        /// </summary>
        public ObservableDictionary<string, string> Details { get; } = new ObservableDictionary<string, string>();

        /// <summary>
        /// Gets the upgrade failed advices.
        /// </summary>
        public UICollection<Message> UpgradeFailedAdvices { get; } = new UICollection<Message>();

        /// <summary>
        /// The upgrade status resolver.
        /// </summary>
        private Func<string> upgradeStatusResolver;

        /// <summary>
        /// The upgrade status details resolver.
        /// </summary>
        private Func<string> upgradeStatusDetailsResolver;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationMediumCommand"/> class.
        /// </summary>
        /// <param name="execute">Execute</param>
        /// <param name="canExecute">Can execute.</param>
        public CommunicationMediumCommand(Action execute = null, Func<bool> canExecute = null)
            : base(execute, canExecute)
        {
         }

        /// <summary>
        /// Gets the concatenation of all the detail values, separated with [br/]
        /// </summary>
        public string DetailsValues
        {
            // Recomputed on each read; no change notification is raised when Details changes.
            get
            {
                // The values are joined in dictionary order; an empty dictionary gives an empty
                // string.
                return string.Join("[br/]", this.Details.Values);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show details
        /// </summary>
        public bool ShowDetails
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the firmware is outdated.
        /// </summary>
        public bool IsFirmwareOutdated
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether an upgrade is available
        /// </summary>
        public bool UpgradeAvailable
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets the upgrade progress in percent.
        /// </summary>
        public double UpgradeProgress
        {
            get => GetBackingValue<double>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets the upgrade severity
        /// </summary>
        public Severity UpgradeSeverity
        {
            get => GetBackingValue<Severity>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets the upgrade header
        /// </summary>
        [LanguageChangeAware]
        public string UpgradeHeaderKey { get; set; }

        /// <summary>
        /// Gets or sets the status message
        /// </summary>
        [LanguageChangeAware]
        public string UpgradeStatusMessage
        {
            get
            {
                // A resolver takes priority over the stored value, so the text is rebuilt on every
                // read, for example after a language change.
                if (this.upgradeStatusResolver != null)
                {
                    // resolve the text by calling the delegate (usefull for dynamically resolved text)
                    return this.upgradeStatusResolver();
                }

                return this.GetBackingValue<string>();
            }
            set
            {
                // The value is stored first, then the resolver is cleared, so an explicit set
                // replaces the dynamic text for good.
                this.SetBackingValue(value);
                // stop getting the value from the delegate argument once it is set explicitely
                this.upgradeStatusResolver = null;
            }
        }

        /// <summary>
        /// Gets or sets the status details
        /// </summary>
        [LanguageChangeAware]
        public string UpgradeStatusDetails
        {
            get
            {
                if (this.upgradeStatusDetailsResolver != null)
                {
                    // resolve the text by calling the delegate (usefull for dynamically resolved text)
                    return this.upgradeStatusDetailsResolver();
                }

                return this.GetBackingValue<string>();
            }
            set
            {
                // An explicit set removes the resolver, the same as for the status message.
                this.SetBackingValue(value);
                // stop getting the value from the delegate argument once it is set explicitely
                this.upgradeStatusDetailsResolver = null;
            }
        }

        /// <summary>
        /// Gets or sets the StartFirmwareUpgradeCommand.
        /// </summary>
        public UICommand StartFirmwareUpgradeCommand { get; set; }

        /// <summary>
        /// Gets or sets the RetryFirmwareUpgradeCommand.
        /// </summary>
        public UICommand RetryFirmwareUpgradeCommand { get; set; }

        /// <summary>
        /// Gets or sets the OpenFirmwareUpgradeHelpCommand.
        /// </summary>
        public UICommand OpenFirmwareUpgradeHelpCommand { get; set; }

        /// <summary>
        /// Gets or sets the SaveSupportFileCommand.
        /// </summary>
        public UICommand SaveSupportFileCommand { get; set; }

        /// <summary>
        /// Sets the upgrade message resolvers.
        /// </summary>
        /// <param name="upgradeStatusMessageResolver">The upgrade status message resolver.</param>
        /// <param name="upgradeDetailsResolver">The upgrade details resolver.</param>
        public void SetUpgradeMessageResolvers(Func<string> upgradeStatusMessageResolver, Func<string> upgradeDetailsResolver)
        {
            this.upgradeStatusResolver = upgradeStatusMessageResolver;
            this.upgradeStatusDetailsResolver = upgradeDetailsResolver;

            // The resolvers are not stored values, so change notification has to be raised by hand
            // for bindings to read again.
            this.RaisePropertyChanged(nameof(this.UpgradeStatusMessage), nameof(this.SetUpgradeMessageResolvers));
            this.RaisePropertyChanged(nameof(this.UpgradeStatusDetails), nameof(this.SetUpgradeMessageResolvers));
        }

        /// <inheritdoc />
        public override void Refresh()
        {
            base.Refresh();
            // The child commands are refreshed too, so their enabled state follows this command's
            // refresh.
            this.StartFirmwareUpgradeCommand?.Refresh();
            this.OpenFirmwareUpgradeHelpCommand?.Refresh();
            this.RetryFirmwareUpgradeCommand?.Refresh();
            this.SaveSupportFileCommand?.Refresh();
            // Raised so resolver-backed texts are read again on refresh.
            this.RaisePropertyChanged(nameof(this.UpgradeStatusMessage), nameof(Refresh));
            this.RaisePropertyChanged(nameof(this.UpgradeStatusDetails), nameof(Refresh));
        }
    }
}
