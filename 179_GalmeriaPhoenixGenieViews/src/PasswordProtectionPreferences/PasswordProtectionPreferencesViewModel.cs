/*
 * Edits the password preference and its protection status: the constructor creates a password
 * manager, Initialize loads the protection-status command from configuration and seeds the panel,
 * and setting Password validates it and writes both preferences. A valid password that was
 * previously invalid restores protection from the default-duration preference, and an invalid
 * password forces protection to inactive. Changes to the selected protection option recompute
 * whether the fixed-password notice is hidden.
 */
using System.Linq;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.PasswordProtection;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.PasswordProtectionPreferences
{
    [Export(typeof(PasswordProtectionPreferencesViewModel), IsSingleton = false)]
    public class PasswordProtectionPreferencesViewModel : CommonUI.Preferences.PreferencePanelViewModelBase
    {
        private const string ProtectionStatusCommandKey = "ProtectionStatus";
        /// <summary>
        /// Protection value meaning inactive, matched against subcommand Ids such as "0".
        /// </summary>
        private const int NotActivePasswordProtection = 0;

        private readonly IPasswordManager passwordManager;
        private readonly CommonUI.Preferences.PreferencePath passwordPath = new CommonUI.Preferences.PreferencePath() { Category = "Password", Element = "Password" };
        private readonly CommonUI.Preferences.PreferencePath protectionStatusPath = new CommonUI.Preferences.PreferencePath() { Category = "Password", Element = "ProtectionStatus" };
        private readonly CommonUI.Preferences.PreferencePath defaultDurationPath = new CommonUI.Preferences.PreferencePath() { Category = "Password", Element = "DefaultDuration" };

        public bool IsPasswordEnabled
        {
            get { return this.GetBackingValue<bool>(); }
            private set { this.SetBackingValue(value); }
        }

        public bool HideFixedPasswordInfo
        {
            get { return this.GetBackingValue<bool>(); }
            private set { this.SetBackingValue(value); }
        }

        public string Password
        {
            get { return this.GetBackingValue<string>(); }
            set 
            {
                this.SetBackingValue(value);
                this.ValidateAndUpdatePassword();
            }
        }

        public bool? IsPasswordValid
        {
            get { return this.GetBackingValue<bool?>(); }
            set { this.SetBackingValue(value); }
        }

        public HierarchicalUICommand ProtectionStatus
        {
            get;
            private set;
        }

        [Phoenix.Composition.ImportingConstructor]
        public PasswordProtectionPreferencesViewModel(IViewModelSupport viewModelSupport, 
            System.Lazy<CommonUI.Preferences.IPreferenceManager> preferenceManager,
            System.Lazy<IPasswordManagerFactory> passwordManagerFactory,
            System.Lazy<CommonUI.Preferences.IPreferenceAssemblyRegistry> assemblyRegistry)
            : base(viewModelSupport, preferenceManager, assemblyRegistry)
        {
            // Forces the lazy factory at construction, so each view model instance gets its own
            // manager.
            this.passwordManager = passwordManagerFactory.Value.CreatePasswordManager();
        }

        public override void Initialize()
        {
            base.Initialize();

            // ProtectionStatus must be assigned before Password is set below, because setting
            // Password can select subcommands on it.
            this.LoadPreferenceCommandsFromConfigurationFile("Password");
            this.ProtectionStatus = this.PreferenceCommands[ProtectionStatusCommandKey];

            foreach (var command in this.ProtectionStatus.Subcommands)
            {
                // Copied into a local so each lambda keeps its own command's label; a label "X"
                // resolves to String.Common.PasswordProtection.X.Label on each lookup.
                var keyPart = command.Label;
                command.SetResourceLabelDelegate(() => Phoenix.CommonUI.PhoenixStringExtension.GetString($"String.Common.PasswordProtection.{keyPart}.Label"));
            }

            this.InitialSettings[this.passwordPath] = this.GetPreference<string>(this.passwordPath);
            this.InitialSettings[this.protectionStatusPath] = this.GetPreference<int>(this.protectionStatusPath);

            this.IsPasswordEnabled = this.passwordManager.IsPreferencePasswordEditable;
            // On this first validation IsPasswordValid is still null, so a valid password leaves
            // the status untouched, while an invalid one forces it inactive.
            this.Password = this.passwordManager.InitialPreferencePasswordToShow();
            // The stored value is cast to dynamic so that ToSelectedCommand(int) is chosen at
            // runtime; this overrides any selection made while setting Password.
            this.ProtectionStatus.SelectedSubcommand = ToSelectedCommand((dynamic)this.InitialSettings[this.protectionStatusPath]);

            this.ProtectionStatus.PropertyChanged += OnProtectionStatusChanged;

            // Called directly because the handler was attached only after the initial selection
            // was made.
            UpdateHidePasswordInfo();
        }

        public override string HelpId => "Help.39_MenuPreferences_DataProtection_Password";

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            // Detaches the handler attached in Initialize.
            this.ProtectionStatus.PropertyChanged -= OnProtectionStatusChanged;
        }

        private void ValidateAndUpdatePassword()
        {
            // True only when the previous result was explicitly false; a null result counts as not
            // invalid.
            var wasPasswordInvalid = this.IsPasswordValid.HasValue && !this.IsPasswordValid.Value;
            string validatedPassword;
            this.IsPasswordValid = this.passwordManager.ValidatePreferencePassword(this.Password, out validatedPassword);
            this.UpdatePasswordAndProtectionStatus(wasPasswordInvalid, validatedPassword);
        }

        /// <summary>
        /// With previous false and new true, the default duration is applied; with previous null or
        /// true and new true, the status is unchanged; with a false new result, protection goes
        /// inactive.
        /// </summary>
        private void UpdatePasswordAndProtectionStatus(bool wasPasswordValid, string validatedPassword)
        {
            SetPreference(this.IsPasswordValid.Value ? validatedPassword : string.Empty, this.passwordPath);

            // Accept new password and recover protection state
            if (this.IsPasswordValid.HasValue && this.IsPasswordValid.Value && wasPasswordValid)
            {
                var protection = GetPreference<int>(this.defaultDurationPath);
                this.ProtectionStatus.SelectedSubcommand = ToSelectedCommand(protection);
                SetPreference(ToPasswordProtection(this.ProtectionStatus.SelectedSubcommand.Id), this.protectionStatusPath);
            }

            // New password is invalid, so protection is switched off
            else if (!this.IsPasswordValid.HasValue || !this.IsPasswordValid.Value)
            {
                this.ProtectionStatus.SelectedSubcommand = ToSelectedCommand(NotActivePasswordProtection);
                SetPreference(ToPasswordProtection(this.ProtectionStatus.SelectedSubcommand.Id), this.protectionStatusPath);
            }
        }

        private IUICommand ToSelectedCommand(int protection)
        {
            // Example: protection 2 selects the subcommand whose Id is "2"; when none matches, the
            // first subcommand is used, so the list must not be empty.
            return this.ProtectionStatus.Subcommands.FirstOrDefault(x => x.Id == protection.ToString()) ?? this.ProtectionStatus.Subcommands.First();
        }

        private static int ToPasswordProtection(string id)
        {
            // Subcommand Ids must be integer strings, since they are parsed directly.
            return int.Parse(id);
        }

        private void OnProtectionStatusChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(HierarchicalUICommand.SelectedSubcommand))
            {
                this.UpdateHidePasswordInfo();
            }
        }

        private void UpdateHidePasswordInfo()
        {
            // Example: status Id "0" hides the notice; Id "1" hides it only when the password is
            // editable.
            this.HideFixedPasswordInfo = 
                ToPasswordProtection(this.ProtectionStatus.SelectedSubcommand.Id) == NotActivePasswordProtection || 
                this.IsPasswordEnabled;
        }
    }
}
