/*
 * Drives the measurement modules preference panel, where the user picks a fitting module or the
 * VerifitLink module and, for VerifitLink, enters an IP address or hostname and tests whether a
 * device answers there. AddCommands loads the MeasurementModules layout, appends the module
 * options and builds the test command. Initialize reads the stored module, address type and
 * addresses and validates them. The address setters validate the text, reset the scan status and
 * persist only valid values, while the SetPreference override reacts to module and address-type
 * changes. A test run sets ScanStatus to Running, and the completed and device-found events move
 * it to NotFound or Found, which refreshes the labels, the enabled state and the command.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;

using Galmeria.Phoenix.ApplicationService.LoggingService;

using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;

using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.Verifit;
using Galmeria.Phoenix.CommonUI.Preferences;

using Galmeria.Phoenix.Composition;

using Galmeria.Phoenix.GenieViews.Verifit;
using Galmeria.Phoenix.GenieViews.Preferences;


namespace Galmeria.Phoenix.GenieViews.MeasurementModulesPreferences
{
    [Export(typeof(MeasurementModulesPreferencesViewModel), IsSingleton = false)]
    public class MeasurementModulesPreferencesViewModel
        : ResettablePreferencePanelViewModel, ILoggable
    {
        /// <summary>
        /// Returns null when the optional logger was not supplied, because logging defaults to null
        /// and the null-conditional access skips it.
        /// </summary>
        public ILogging Logging { get { return logging?.Value; } }

        [ImportingConstructor]
        public MeasurementModulesPreferencesViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IOfficeSystemManager> officeSystemManager,
            Lazy<IAutoFitPreferencePathProvider> autoFitPreferencePathProvider,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IPreferenceAssemblyRegistry> assemblyRegistry,
            Lazy<IClfsManager> clfsManager,
            Lazy<IInputConverter>[] inputConverters,
            [Instance(IsOptional = true)] Lazy<ILogging<MeasurementModulesPreferencesViewModel>> logging = null)
            : base(viewModelSupport, preferenceManager, assemblyRegistry)
        {
            this.logging = logging;
            this.officeSystemManager = officeSystemManager;
            this.autoFitPreferencePathProvider = autoFitPreferencePathProvider;
            this.fittingSupport = fittingSupport;
            this.clfsManager = clfsManager;

            // Both constraints are built from the injected input converters and are reused for
            // every validation of typed addresses.
            this.ipAddressConstraint = new IPAddressConstraint(inputConverters);
            this.hostnameConstraint = new HostnameConstraint(inputConverters);
        }

        public bool IsVerifitModuleSelected
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public bool IsHostnameSelected
        {
            get { return GetBackingValue<bool>(); }
            private set { SetBackingValue(value); }
        }

        public string ClfsIpAddress
        {
            get { return GetBackingValue<string>(); }
            set
            {
                // Validation runs before the value is stored, so IsAddressValid always describes
                // the text now shown. Resetting ScanStatus discards any earlier test result for
                // the old address. An invalid entry such as "" is kept in the field but is not
                // written to the preference.
                IsAddressValid = ValidateIpAddress(value);
                SetBackingValue(value);
                ScanStatus = ScanStatus.NotRun;
                if (IsAddressValid is false)
                {
                    return;
                }
                SetPreference(value, VerifitSupport.VerifitIpAddressPreferencePath);
            }
        }

        public string ConnectionStatusLabel
        {
            get { return GetBackingValue<string>(); }
            private set { SetBackingValue(value); }
        }

        public string ConnectionStatusDescription
        {
            get { return GetBackingValue<string>(); }
            private set { SetBackingValue(value); }
        }

        public string ClfsHostname
        {
            get { return GetBackingValue<string>(); }
            set
            {
                // Same flow as ClfsIpAddress, but it checks against the hostname constraint and
                // persists to the hostname preference path.
                IsAddressValid = ValidateHostname(value);
                SetBackingValue(value);
                ScanStatus = ScanStatus.NotRun;
                if (IsAddressValid is false)
                {
                    return;
                }
                SetPreference(value, VerifitSupport.VerifitHostnamePreferencePath);
            }
        }

        /// <summary>
        /// Null means no validation has run yet. CanCommit treats null as not committable, and
        /// CanExecuteTestConnection treats it as false.
        /// </summary>
        public bool? IsAddressValid
        {
            get { return GetBackingValue<bool?>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Set to false while a scan is running, so the address controls cannot change the target
        /// during a test.
        /// </summary>
        public bool VerifitIpControlsEnabled
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public UICommand TestConnectionCommand
        {
            get { return GetBackingValue<UICommand>(); }
            set { SetBackingValue(value); }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Update convenience boolean to match the preference
            this.IsVerifitModuleSelected =
                VerifitModuleId == GetPreference<string>(autoFitPreferencePathProvider.Value.SelectedModule);

            // Verifit preferences
            IsHostnameSelected =
                NetworkAddressType.Hostname == GetPreference<NetworkAddressType>(VerifitSupport.VerifitAddressTypePreferencePath);
            // Both setters overwrite IsAddressValid with their own result, so after these two
            // lines it reflects the hostname alone.
            ClfsIpAddress = GetPreference<string>(VerifitSupport.VerifitIpAddressPreferencePath);
            ClfsHostname = GetPreference<string>(VerifitSupport.VerifitHostnamePreferencePath);

            // Recomputes IsAddressValid for the address type actually selected, replacing the
            // hostname-only result left by the setters above.
            ValidateAddress();

            // Fills the connection status strings and the enabled state, because ScanStatus's
            // setter skips the UI update when the status does not change.
            UpdateTestConnectionUI();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            PreferenceLayout layout = PreferenceManager.LoadConfiguration("MeasurementModules");
            // When the layout cannot be loaded, the commands are cleared and the method returns
            // before TestConnectionCommand or any module options are created.
            if (layout == null)
            {
                this.Log().Error("Unable to load the preference configuration file for the group MeasurementModules");
                PreferenceCommands.Clear();
                return;
            }

            TestConnectionCommand = new UICommand(TestConnection, CanExecuteTestConnection, () => true)
            {
                LabelKey = "String.Preferences.MeasurementModules.Command.Verifit.TestConnection.Description",
            };

            // The module options are appended to the layout first, so
            // LoadPreferenceCommandsFromLayout turns them into subcommands.
            AddElementsFromBusinessLogic(layout);

            LoadPreferenceCommandsFromLayout(layout);
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToTestConnectionEvents();
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeToTestConnectionEvents();
        }

        protected override void RegisterConditions()
        {
            base.RegisterConditions();

            // Insertion gain is allowed unless the selected AutoFitModules subcommand is a Verifit
            // module. A missing command or selection gives a null id, which the list does not
            // contain, so the condition evaluates to true.
            RegisterCondition(
                "Preferences.MeasurementModules.IsInsertionGainAllowed",
                _ =>
                {
                    string autoFitModuleId = PreferenceCommands?["AutoFitModules"]?.SelectedSubcommand?.Id;
                    return !verifitModuleIds!.Contains(autoFitModuleId);
                });
        }

        public override string HelpId
        {
            get
            {
                return "Help.36B_MenuPreferences_CustomizeSoftware_MeasurementModules";
            }
        }

        public override bool CanCommit()
        {
            if (!base.CanCommit())
            {
                return false;
            }

            if (IsVerifitModuleSelected is false)
            {
                return true;
            }

            // When VerifitLink is selected, committing requires a non-empty address for the chosen
            // type plus a validation result of true. For example, with hostname selected and
            // ClfsHostname empty, the method returns false.
            if (IsVerifitModuleSelected
                && (IsHostnameSelected
                    ? !string.IsNullOrEmpty(ClfsHostname)
                    : !string.IsNullOrEmpty(ClfsIpAddress)))
            {
                if (IsAddressValid.HasValue)
                {
                    return IsAddressValid.Value;
                }
            }

            return false;
        }

        protected override void SetPreference(object choice, PreferencePath path)
        {
            base.SetPreference(choice, path);

            // Runs only when the selected measurement module changes. The recursive SetPreference
            // calls below use other paths, so they do not re-enter this branch.
            if (path.Equals(autoFitPreferencePathProvider.Value.SelectedModule))
            {
                IsVerifitModuleSelected =
                    VerifitModuleId.Equals(choice);

                if (IsVerifitModuleSelected)
                {
                    // Choosing VerifitLink forces the REM procedure to Speechmapping in both the
                    // stored preference and the visible selection. First requires the
                    // AutoFitRemProcedure command to have a subcommand with id "Speechmapping".
                    var remProceduresCommand = PreferenceCommands["AutoFitRemProcedure"];
                    SetPreference(RemProcedure.Speechmapping, autoFitPreferencePathProvider.Value.RemProcedure);

                    remProceduresCommand.SelectedSubcommand =
                        remProceduresCommand.Subcommands.First(sc => sc.Id == "Speechmapping");
                }
                else if (IsAddressValid.HasValue)
                {
                    if (!IsAddressValid.Value)
                    {
                        if (IsHostnameSelected)
                        {
                            ClfsHostname = ClfsHostNamePreferenceDefault;
                        }
                        else
                        {
                            ClfsIpAddress = ClfsIpAddressPreferenceDefault;
                        }
                    }
                }

                // Update dependencies
                PreferenceCommandsRequerySuggestedEvent preferenceCommandsRequerySuggestedEvent =
                    new PreferenceCommandsRequerySuggestedEvent();
                // Published after the module change so that the preference commands can re-query
                // conditions such as IsInsertionGainAllowed.
                PublishEvent(preferenceCommandsRequerySuggestedEvent);
            }

            if (path.Equals(VerifitSupport.VerifitAddressTypePreferencePath))
            {
                // Any choice that is not a boxed NetworkAddressType becomes the enum's default
                // value, so it counts as Hostname only if Hostname is that default.
                IsHostnameSelected =
                    (choice as NetworkAddressType?).GetValueOrDefault() == NetworkAddressType.Hostname;
                // Changing the address type changes the test target, so the old scan result is
                // discarded and the validity is recomputed for the other field.
                ScanStatus = ScanStatus.NotRun;
                ValidateAddress();

                // Update dependencies
                PreferenceCommandsRequerySuggestedEvent preferenceCommandsRequerySuggestedEvent =
                    new PreferenceCommandsRequerySuggestedEvent();
                PublishEvent(preferenceCommandsRequerySuggestedEvent);
            }
        }

        public override void ResetToFactoryDefault()
        {
            base.ResetToFactoryDefault();
            // Each setter revalidates and persists its default when that default is valid.
            // ValidateAddress then fixes IsAddressValid for the selected type, since the hostname
            // setter ran last.
            ClfsIpAddress = ClfsIpAddressPreferenceDefault;
            ClfsHostname = ClfsHostNamePreferenceDefault;
            ValidateAddress();
            // Refreshed explicitly because the validity may change without any change in
            // ScanStatus, and it is ScanStatus's setter that normally refreshes the command.
            TestConnectionCommand.Refresh();
        }

        /// <summary>
        /// Updates UI items based on the status of the TestConnection operation.
        /// </summary>
        private void UpdateTestConnectionUI()
        {
            VerifitIpControlsEnabled = ScanStatus != ScanStatus.Running;
            UpdateConnectionStatusStrings();
        }

        [LanguageChangeAware]
        private void UpdateConnectionStatusStrings()
        {
            string statusLabelKey, statusDescriptionKey;
            // The Running and NotRun states have no description key, so
            // ConnectionStatusDescription becomes null for them. Unknown values fall through to
            // NotRun.
            switch (ScanStatus)
            {
                case ScanStatus.NotFound:
                    statusLabelKey = "String.Preferences.MeasurementModules.Verifit.TestConnection.ConnectionStatus.NotFound";
                    statusDescriptionKey = "String.Preferences.MeasurementModules.Verifit.TestConnection.StatusDescription.NotFound";
                    break;

                case ScanStatus.Found:
                    statusLabelKey = "String.Preferences.MeasurementModules.Verifit.TestConnection.ConnectionStatus.Found";
                    statusDescriptionKey = "String.Preferences.MeasurementModules.Verifit.TestConnection.StatusDescription.Found";
                    break;

                case ScanStatus.Running:
                    statusLabelKey = "String.Preferences.MeasurementModules.Verifit.TestConnection.ConnectionStatus.Running";
                    statusDescriptionKey = null;
                    break;

                case ScanStatus.NotRun:
                default:
                    statusLabelKey = "String.Preferences.MeasurementModules.Verifit.TestConnection.ConnectionStatus.NotRun";
                    statusDescriptionKey = null;
                    break;
            }

            ConnectionStatusLabel = GetLocalizedString(statusLabelKey);
            ConnectionStatusDescription = statusDescriptionKey != null ? GetLocalizedString(statusDescriptionKey) : null;
        }

        #region Test Connection

        private void SubscribeToTestConnectionEvents()
        {
            SubscribeToEvent<NetworkAddressTestCompletedEvent>(OnNetworkAddressTestCompleted);
            SubscribeToEvent<NetworkAddressTestDeviceFoundEvent>(OnNetworkAddressTestDeviceFound);
        }

        private void UnsubscribeToTestConnectionEvents()
        {
            UnsubscribeFromEvent<NetworkAddressTestCompletedEvent>(OnNetworkAddressTestCompleted);
            UnsubscribeFromEvent<NetworkAddressTestDeviceFoundEvent>(OnNetworkAddressTestDeviceFound);
        }

        private string TestConnectionGetTargetAddress()
        {
            // The same address is used to start a test and to match the result events, so the two
            // must agree on the selected type.
            return IsHostnameSelected ? ClfsHostname : ClfsIpAddress;
        }

        private void TestConnection()
        {
            // Setting Running first disables the address controls and the command before the
            // request is sent.
            ScanStatus = ScanStatus.Running;
            clfsManager.Value.TestNetworkAddressForDevice(TestConnectionGetTargetAddress());
        }

        private bool CanExecuteTestConnection()
        {
            // A test can start only when no scan is running and the address has validated as true.
            // A null validity blocks it.
            return ScanStatus != ScanStatus.Running && IsAddressValid.GetValueOrDefault();
        }

        private void OnNetworkAddressTestCompleted(NetworkAddressTestCompletedEvent e)
        {
            // Results for any other address are ignored, for example when the user switched the
            // address type after starting a test.
            if (TestConnectionGetTargetAddress() != e.AddressOrHostname)
            {
                return;
            }

            // Completion marks NotFound only while the scan is still Running. A Found status
            // already set by a device-found event is therefore kept.
            if (ScanStatus == ScanStatus.Running)
            {
                ScanStatus = ScanStatus.NotFound;
            }
        }

        private void OnNetworkAddressTestDeviceFound(NetworkAddressTestDeviceFoundEvent e)
        {
            // Sets Found whatever the current status is, provided the event concerns the current
            // target address.
            if (TestConnectionGetTargetAddress() == e.AddressOrHostname)
            {
                ScanStatus = ScanStatus.Found;
            }
        }

        #endregion

        private void AddElementsFromBusinessLogic(PreferenceLayout layout)
        {
            // The layout must contain an element with id AutoFitModules, because its index is used
            // below to append options.
            int autoFitModuleIndex = layout.Elements.FindIndex(e => e.Id.Equals("AutoFitModules"));

            autoFitModuleNames = GetAutoFitModuleNames();
            verifitModuleIds = GetVerifitModuleIds();

            foreach (string autoFitModule in autoFitModuleNames)
            {
                // Fitting module names serve as both id and label, without localization.
                layout.Elements[autoFitModuleIndex].Options.Add(new PreferenceOption()
                {
                    Id = autoFitModule,
                    Label = autoFitModule,
                });
            }

            foreach (string verifitModule in verifitModuleIds)
            {
                layout.Elements[autoFitModuleIndex].Options.Add(new PreferenceOption()
                {
                    Id = verifitModule,
                    Label = $"String.Preferences.MeasurementModules.Group.{verifitModule}".GetString(),
                });
            }
        }

        private List<String> GetAutoFitModuleNames()
        {
            // Asks the office system manager for the fitting modules on the current fitting
            // connection and keeps only their names.
            return new List<String>(
                officeSystemManager.Value
                    .GetModuleList(fittingSupport.Value.Connection, OfficeModuleType.FittingModule)
                    .Select(x => x.ModuleName));
        }

        private List<String> GetVerifitModuleIds()
        {
            // A single-element list holding VerifitModuleId. It is used both for the layout
            // options and for the insertion gain condition.
            return Enumerable.ToList(new[] { VerifitModuleId });
        }

        private void ValidateAddress()
        {
            IsAddressValid = IsHostnameSelected ? ValidateHostname(ClfsHostname) : ValidateIpAddress(ClfsIpAddress);
        }

        private bool ValidateIpAddress(string ipAddress)
        {
            // Null or empty text is rejected before the constraint is applied. Parsing uses the
            // invariant culture so that the result does not depend on the UI language.
            return !string.IsNullOrEmpty(ipAddress)
                   && ipAddressConstraint.Apply(ipAddress, CultureInfo.InvariantCulture).IsValid;
        }

        private bool ValidateHostname(string hostname)
        {
            return !string.IsNullOrEmpty(hostname)
                   && hostnameConstraint.Apply(hostname, CultureInfo.InvariantCulture).IsValid;
        }

        private string ClfsIpAddressPreferenceDefault
        {
            get { return PreferenceManager.GetPreferenceDefault<string>(VerifitSupport.VerifitIpAddressPreferencePath); }
        }

        private string ClfsHostNamePreferenceDefault
        {
            get { return PreferenceManager.GetPreferenceDefault<string>(VerifitSupport.VerifitHostnamePreferencePath); }
        }

        private string VerifitModuleId
        {
            get { return "VerifitLink"; }
        }

        private ScanStatus ScanStatus
        {
            get { return GetBackingValue<ScanStatus>(); }
            set
            {
                // The early return skips the UI update and the command refresh when the status
                // does not change. Other cases rely on AddCommands having created
                // TestConnectionCommand, because Refresh is called on it.
                if (value == GetBackingValue<ScanStatus>())
                {
                    return;
                }


                SetBackingValue(value);

                UpdateTestConnectionUI();
                TestConnectionCommand.Refresh();
            }
        }

        private readonly Lazy<IOfficeSystemManager> officeSystemManager;
        private readonly Lazy<IAutoFitPreferencePathProvider> autoFitPreferencePathProvider;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IClfsManager> clfsManager;

        private readonly IPAddressConstraint ipAddressConstraint;
        private readonly HostnameConstraint hostnameConstraint;

        /// <summary>
        /// Both lists are filled in AddElementsFromBusinessLogic. verifitModuleIds is read later by
        /// the insertion gain condition.
        /// </summary>
        private List<String> autoFitModuleNames;
        private List<String> verifitModuleIds;

        private readonly Lazy<ILogging<MeasurementModulesPreferencesViewModel>> logging;
    }
}
