/*
 * Per-instance view model for a confirmation dialog where the user picks hostname or IP address
 * for the Verifit connection, edits it and connects. Configure must be called before commands are
 * added, because AddCommands reads the stored address type and both addresses from the configured
 * paths and labels the selector with the configured keys. Every address edit or type switch
 * re-validates the active address and refreshes the commands, so Connect is enabled only while
 * that address passes its constraint and is not blank. When Connect runs, the chosen type and
 * address are written to preferences before the caller's connect action.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Preferences;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit.VerifitNetworkErrorDialog
{
    [Export(typeof(VerifitNetworkErrorDialogViewModel), IsSingleton = false)]
    public class VerifitNetworkErrorDialogViewModel : ConfirmationDialogViewModelBase
    {
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IInputConverter>[] inputConverters;
        /// <summary>
        /// This and the next five fields stay null until Configure is called.
        /// </summary>
        private PreferencePath verifitAddressTypePreferencePath;
        private PreferencePath verifitHostnamePreferencePath;
        private PreferencePath verifitIpAddressPreferencePath;
        private string verifitAddressTypeLabelKey;
        private string verifitHostnameLabelKey;
        private string verifitIpLabelKey;
        /// <summary>
        /// Result of the last ValidateVerifitAddress call; Connect's canExecute reads this cached
        /// value instead of validating again.
        /// </summary>
        private bool isNetworkAddressValid;

        /// <summary>
        /// The actions passed to InitializeConfirmationCommands must contain this id.
        /// </summary>
        protected const string ConnectCommandId = "ConnectVerifit";
        private const string TestConnectionErrorGroupName = "VerifitAddressErrorGroup";

        [ImportingConstructor]
        public VerifitNetworkErrorDialogViewModel(IViewModelSupport viewModelSupport, 
            Lazy<IPreferenceManager> preferenceManager, 
            Lazy<IInputConverter>[] inputConverters) : base(viewModelSupport)
        {
            this.preferenceManager = preferenceManager;
            this.inputConverters = inputConverters;
            VerifitAddressValidationErrors = new ConstraintErrorsContainer();
            VerifitAddressValidationErrors.AddErrorGroup(TestConnectionErrorGroupName);
        }
        public ConstraintErrorsContainer VerifitAddressValidationErrors
        {
            get { return GetBackingValue<ConstraintErrorsContainer>(nameof(VerifitAddressValidationErrors)); }
            private set { SetBackingValue(value, nameof(VerifitAddressValidationErrors)); }
        }

        public void Configure(PreferencePath verifitAddressTypePreferencePath,
            PreferencePath verifitHostnamePreferencePath,
            PreferencePath verifitIpAddressPreferencePath,
            string verifitAddressTypeLabelKey,
            string verifitHostnameLabelKey,
            string verifitIpLabelKey)
        {
            this.verifitAddressTypePreferencePath = verifitAddressTypePreferencePath;
            this.verifitHostnamePreferencePath = verifitHostnamePreferencePath;
            this.verifitIpAddressPreferencePath = verifitIpAddressPreferencePath;
            this.verifitAddressTypeLabelKey = verifitAddressTypeLabelKey;
            this.verifitHostnameLabelKey = verifitHostnameLabelKey;
            this.verifitIpLabelKey = verifitIpLabelKey;
        }

        public HierarchicalUICommand SelectVerifitAddressTypeCommand { get; set; }

        public string ClfsIpAddress
        {
            get { return GetBackingValue<string>(nameof(ClfsIpAddress)); }
            set
            {
                SetBackingValue(value, nameof(ClfsIpAddress));
                ValidateVerifitAddress();
                // The setters also run inside IntializeAddressTypeCommand before the selector
                // exists; without this check RefreshCommands would dereference a null selector.
                if (SelectVerifitAddressTypeCommand != null) RefreshCommands();
            }
        }

        public string ClfsHostname
        {
            get { return GetBackingValue<string>(nameof(ClfsHostname)); }
            set
            {
                SetBackingValue(value, nameof(ClfsHostname));
                ValidateVerifitAddress();
                if (SelectVerifitAddressTypeCommand != null) RefreshCommands();
            }
        }

        public bool IsHostnameSelected
        {
            get { return GetBackingValue<bool>(nameof(IsHostnameSelected)); }
            private set { SetBackingValue(value, nameof(IsHostnameSelected)); }
        }

        protected override void InitializeConfirmationCommands(IDictionary<string, System.Action> actionsMapping, IDictionary<string, System.Func<bool>> canExecutes = null, string primaryCommandId = null)
        {
            // The dictionary indexer throws if no action is registered under ConnectCommandId.
            var originalConnectAction = actionsMapping[ConnectCommandId];
            canExecutes = canExecutes ?? new Dictionary<string, System.Func<bool>>();
            // A missing canExecute for Connect is treated as always true further down.
            var originalConnectCanExecute = canExecutes != null && canExecutes.ContainsKey(ConnectCommandId) ? canExecutes[ConnectCommandId] : null;
            // Replaces the caller's action with one that saves the address type and address first,
            // then runs the original.
            actionsMapping[ConnectCommandId] = () =>
            {
                preferenceManager.Value.SetPreference(verifitAddressTypePreferencePath, IsHostnameSelected ? NetworkAddressType.Hostname : NetworkAddressType.IpAddress);
                // Only the address for the selected type is saved; edits to the other field are
                // not kept.
                preferenceManager.Value.SetPreference(GetNetworkAddressPreferencePath(), IsHostnameSelected ? ClfsHostname : ClfsIpAddress);
                originalConnectAction();
            };
            // Both conditions must hold: if the original check returns true but the address is
            // blank, Connect stays disabled.
            canExecutes[ConnectCommandId] = () => (originalConnectCanExecute?.Invoke() ?? true) && isNetworkAddressValid;
            base.InitializeConfirmationCommands(actionsMapping, canExecutes, primaryCommandId);
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            IntializeAddressTypeCommand();
        }

        private void IntializeAddressTypeCommand()
        {
            // The address type is set before the addresses, so the validation their setters
            // trigger uses the stored type. The last setter therefore leaves isNetworkAddressValid
            // matching the stored address.
            var verifitDefaultAddressType = preferenceManager.Value.GetPreference<NetworkAddressType>(verifitAddressTypePreferencePath);
            IsHostnameSelected = verifitDefaultAddressType == NetworkAddressType.Hostname;
            ClfsIpAddress = preferenceManager.Value.GetPreference<string>(verifitIpAddressPreferencePath);
            ClfsHostname = preferenceManager.Value.GetPreference<string>(verifitHostnamePreferencePath);

            var hostNameCommand = new UICommand(ExecuteSelectHostname) { LabelKey = verifitHostnameLabelKey };
            var ipCommand = new UICommand(ExecuteSelectIpAddress) { LabelKey = verifitIpLabelKey };
            SelectVerifitAddressTypeCommand = new HierarchicalUICommand { LabelKey = verifitAddressTypeLabelKey };
            SelectVerifitAddressTypeCommand.Subcommands.Add(hostNameCommand);
            SelectVerifitAddressTypeCommand.Subcommands.Add(ipCommand);
            // The initially selected subcommand matches the stored address type.
            SelectVerifitAddressTypeCommand.SelectedSubcommand = IsHostnameSelected ? hostNameCommand : ipCommand;
            // Refreshes once the selector exists, so Connect's enabled state reflects the loaded
            // address.
            RefreshCommands();
        }

        private void ExecuteSelectHostname()
        {
            IsHostnameSelected = true;
            // The other address may be empty or invalid, so switching type must validate again
            // before Connect's state is refreshed.
            ValidateVerifitAddress();
            RefreshCommands();
        }

        private void ExecuteSelectIpAddress()
        {
            IsHostnameSelected = false;
            ValidateVerifitAddress();
            RefreshCommands();
        }

        private PreferencePath GetNetworkAddressPreferencePath()
        {
            return IsHostnameSelected? verifitHostnamePreferencePath : verifitIpAddressPreferencePath;
        }

        private void RefreshCommands()
        {
            SelectVerifitAddressTypeCommand.Subcommands.ForEach(a => a.Refresh());
            Commands.ForEach(a => a.Refresh());
        }

        private void ValidateVerifitAddress()
        {
            // Only the address for the selected type is checked; the other field is ignored.
            var address = IsHostnameSelected ? ClfsHostname : ClfsIpAddress;
            var isValid = IsHostnameSelected
                ? new HostnameConstraint(inputConverters).Apply(address, CultureInfo.InvariantCulture).IsValid
                : new IPAddressConstraint(inputConverters).Apply(address, CultureInfo.InvariantCulture).IsValid;
            // Blank input is rejected even if the constraint accepts it, so "" or "  " always
            // leaves Connect disabled.
            isNetworkAddressValid = isValid && !string.IsNullOrWhiteSpace(address);
        }
    }
}
