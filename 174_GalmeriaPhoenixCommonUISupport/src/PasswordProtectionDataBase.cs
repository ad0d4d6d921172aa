using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.PasswordProtection;

// ReSharper disable once CheckNamespace

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Describes the data of the password protection and the corresponding commands.
    /// </summary>
    /// <typeparam name="T">Describes the type of the configuration consisting of password, password hint and preference due date.</typeparam>
    public abstract class PasswordProtectionDataBase<T> : PhoenixViewModelBase, IExpandable
        where T : IConvertible
    {
        private const string ActivatePasswordProtection = "ActivatePasswordProtection";
        private const string ContinuePasswordProtection = "ContinuePasswordProtection";
        private const string ExpirationDateId = "ExpirationDate";
        private const string PasswordHintId = "PasswordHint";
        private readonly IPasswordManager passwordManager;
        private readonly IPhoenixStringResolver phoenixStringResolver;

        private readonly PreferencePath protectionStatusPath = new PreferencePath
        {
            Category = "Password",
            Element = "ProtectionStatus"
        };

        private readonly PreferencePath protectionPasswordPath = new PreferencePath
        {
            Category = "Password",
            Element = "Password"
        };

        private readonly PreferencePath protectionDueDatePath = new PreferencePath
        {
            Category = "Password",
            Element = "ProtectionDueDate"
        };

        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;
        private readonly Lazy<CommonUI.Preferences.IPreferenceManager> preferenceManager;
        private int protectionStatusDaysPreference;
        private Sideable<DateTime> dueDate = new Sideable<DateTime>();
        private Sideable<DateTime> initialInstrumentDueDate = new Sideable<DateTime>();
        private DateTime preferenceDueDate;

        /// <summary>
        /// The data protection state per side.
        /// </summary>
        protected readonly Sideable<bool> isDataProtectionEnabled = new Sideable<bool>();

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordProtectionDataBase{T}"/> class.
        /// </summary>
        /// <param name="passwordManagerFactory">The password manager factory.</param>
        /// <param name="displayDateTimeProvider">The display date time provider.</param>
        /// <param name="viewModelSupport">The view model support.</param>
        /// <param name="selectionSupport">The selection support.</param>
        /// <param name="phoenixStringResolver">The phoenix string resolver.</param>
        /// <param name="preferenceManager">The preference manager.</param>
        protected PasswordProtectionDataBase(
            Lazy<IPasswordManagerFactory> passwordManagerFactory,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            IPhoenixStringResolver phoenixStringResolver,
            Lazy<CommonUI.Preferences.IPreferenceManager> preferenceManager)
            : base(viewModelSupport)
        {
            passwordManager = passwordManagerFactory.Value.CreatePasswordManager();
            this.displayDateTimeProvider = displayDateTimeProvider;
            this.selectionSupport = selectionSupport;
            this.phoenixStringResolver = phoenixStringResolver;
            this.preferenceManager = preferenceManager;
        }

        /// <summary>
        /// Gets a value indicating whether the data protection feature is available.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is available; otherwise, <c>false</c>.
        /// </value>
        public bool IsAvailable
        {
            get { return GetBackingValue<bool>(nameof(IsAvailable)); }
            set { SetBackingValue(value, nameof(IsAvailable)); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expandable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is expandable; otherwise, <c>false</c>.
        /// </value>
        public bool IsExpandable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is expanded; otherwise, <c>false</c>.
        /// </value>
        public bool IsExpanded
        {
            get { return GetBackingValue<bool>(nameof(IsExpanded)); }
            set { SetBackingValue(value, nameof(IsExpanded)); }
        }

        /// <summary>
        /// Gets or sets the command to activate/deactivate password protection.
        /// </summary>
        public BinauralCommand ActivatePasswordCommand { get; set; }

        /// <summary>
        /// Gets or sets the command to continue with the current password.
        /// </summary>
        public BinauralCommand ContinuePasswordCommand { get; set; }

        /// <summary>
        /// Gets or sets the information about expiration date.
        /// </summary>
        public BinauralUIData ExpirationDate { get; set; }

        /// <summary>
        /// Gets or sets the hint for the password.
        /// </summary>
        public BinauralUIData PasswordHint { get; set; }

        /// <summary>
        /// Gets the protection status of the given side.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <param name="otherSideValue">The value of the other side.</param>
        /// <returns>The protection status of the side.</returns>
        protected abstract bool GetProtectionStatus(StrictSide side, bool otherSideValue);

        /// <summary>
        /// Gets the continue password status of the given side.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <param name="otherSideValue">The value of the other side.</param>
        /// <returns>The continue password status of the side.</returns>
        protected abstract bool GetContinuePasswordStatus(StrictSide side, bool otherSideValue);

        /// <summary>
        /// Gets the label format of the activate password command.
        /// </summary>
        /// <returns>The label format.</returns>
        protected abstract string GetActivatePasswordLabel();

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = ApplicationCore.ApplicationCoreConsts.NotNullJustification)]
        public override void Initialize()
        {
            base.Initialize();
            // Pushes the stored password data to the instruments before any local state is read,
            // so the due dates and flags read below reflect that push.
            passwordManager.UpdatePasswordDataToInstrumentsIfEnabled<T>(ActiveFittingSessionId);
            // Must run before InitializeCommands, because the continuation commands read
            // initialInstrumentDueDate when they are created to set their checked state.
            InitializeInitialInstrumentDueDate();
            // Must also run before InitializeCommands, because CanExecutePasswordContinuation
            // compares against preferenceDueDate.
            UpdatePreferenceDueDate();
            InitializeCommands();
            InitializeExpirationDateItem();
            InitializePasswordHintItem();
            // The section always opens expanded after initialization, whatever state it had
            // before.
            IsExpanded = true;
        }

        /// <summary>
        /// Updates the preference due date.
        /// </summary>
        private void UpdatePreferenceDueDate()
        {
            var dataPassword = passwordManager.PasswordData(ActiveFittingSessionId);
            // A preference due date that is not in the future is ignored, so preferenceDueDate
            // keeps its earlier value, or default(DateTime) on the first call.
            if (dataPassword.PreferencesDueDate > DateTime.Now)
            {
                preferenceDueDate = dataPassword.PreferencesDueDate;
            }
        }

        /// <summary>
        /// Subscribes to the needed events.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = ApplicationCore.ApplicationCoreConsts.NotNullJustification)]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = ApplicationCore.ApplicationCoreConsts.NotNullJustification)]
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            this.SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged);
            this.SubscribeToEvent<PasswordProtectionActivationChangedEvent>(OnPasswordProtectionStatusChanged);
            this.SubscribeToEvent<ApplicationLanguageChangedEvent>(OnApplicationLanguageChanged);
        }

        /// <summary>
        /// Unsubscribes from events.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = ApplicationCore.ApplicationCoreConsts.NotNullJustification)]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = ApplicationCore.ApplicationCoreConsts.NotNullJustification)]
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);
            UnsubscribeFromEvent<PasswordProtectionActivationChangedEvent>(OnPasswordProtectionStatusChanged);
            UnsubscribeFromEvent<ApplicationLanguageChangedEvent>(OnApplicationLanguageChanged);
        }

        /// <summary>
        /// Will be called when language has changed
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = ApplicationCore.ApplicationCoreConsts.NotNullJustification)]
        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            UpdateExpandedState();
            UpdatePasswordHint();
        }

        /// <summary>
        /// Updates the data protection states.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = ApplicationCore.ApplicationCoreConsts.NotNullJustification)]
        public void Update()
        {
            var dataPassword = passwordManager.PasswordData(ActiveFittingSessionId);
            // T is IConvertible so that the preference value can be turned into a day count here.
            // Zero days means the preference does not offer protection, and availability and
            // expansion test for that.
            protectionStatusDaysPreference = Convert.ToInt32(passwordManager.PreferenceDueDate<T>());

            // A missing per-side map counts as protection switched off on both sides.
            isDataProtectionEnabled.Left = dataPassword.IsSideEnabled?.Left ?? false;
            isDataProtectionEnabled.Right = dataPassword.IsSideEnabled?.Right ?? false;

            // Due dates are set before the labels and availability are refreshed, since
            // UpdateExpirationDate reads dueDate.
            SetDueDates(dataPassword);
            UpdateAvailability();
            UpdateProtectionActivation();
            UpdateExpirationDate();
            UpdatePasswordHint();
            // The preference due date is refreshed last, so this pass still uses the previous
            // value when it computes due dates.
            UpdatePreferenceDueDate();

            // The commands are refreshed so their availability picks up the new enabled flags and
            // day count.
            ActivatePasswordCommand.Left?.Refresh();
            ActivatePasswordCommand.Right?.Refresh();
        }

        /// <summary>
        /// Initializes the initial password due date.
        /// </summary>
        private void InitializeInitialInstrumentDueDate()
        {
            // Once a due date has been stored in the preferences, that stored date takes
            // precedence over what the instruments report. This keeps the first instrument date
            // across later writes.
            initialInstrumentDueDate = preferenceManager.Value.GetPreference<Sideable<DateTime>>(protectionDueDatePath);
            if (initialInstrumentDueDate == null)
            {
                var dataProtection = passwordManager.PasswordData(ActiveFittingSessionId);
                if (dataProtection.InstrumentsDueDate != null)
                {
                    // Only a non-null instrument date is stored. A null date leaves the preference
                    // empty, so the lookup runs again on the next Initialize.
                    preferenceManager.Value.SetPreference(protectionDueDatePath, dataProtection.InstrumentsDueDate);
                }

                initialInstrumentDueDate = dataProtection.InstrumentsDueDate;
            }
        }

        /// <summary>
        /// Sets the due dates.
        /// </summary>
        /// <param name="dataProtection">The current data protection.</param>
        private void SetDueDates(DataProtection dataProtection)
        {
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // The instrument date is kept only if it exists, has not expired, and "continue"
                // is checked for that side. Otherwise the side falls back to the preference due
                // date.
                if ((dataProtection.InstrumentsDueDate?.Value(side)) != null
                    && dataProtection.InstrumentsDueDate.Value(side) >= DateTime.Now
                    && ContinuePasswordCommand[side].IsChecked)
                {
                    // When an initial instrument date is known, it takes precedence over the
                    // current instrument date. This way a renewed date does not become the new
                    // "continued" date.
                    dueDate.Assign(side, initialInstrumentDueDate != null
                        ? initialInstrumentDueDate.Value(side)
                        : dataProtection.InstrumentsDueDate.Value(side));
                }
                else
                {
                    dueDate.Assign(side, dataProtection.PreferencesDueDate);
                }
            }
        }

        /// <summary>
        /// Checks the continue password protection status.
        /// </summary>
        /// <param name="continueProtection">The continue protection.</param>
        private void UpdateContinuePasswordStatus(Sideable<bool> continueProtection)
        {
            var dataPassword = passwordManager.PasswordData(ActiveFittingSessionId);
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                if (continueProtection.Value(side))
                {
                    // This assumes initialInstrumentDueDate is not null. Continuation can be
                    // checked only when CanExecutePasswordContinuation found a future initial
                    // date.
                    dueDate.Assign(side, initialInstrumentDueDate.Value(side));
                    ContinuePasswordCommand[side].IsChecked = true;
                }
                else
                {
                    dueDate.Assign(side, dataPassword.PreferencesDueDate);
                    ContinuePasswordCommand[side].IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        private void InitializeCommands()
        {
            ActivatePasswordCommand = new BinauralCommand
            {
                Id = ActivatePasswordProtection,
                Right = CreatePasswordProtectionCommand(StrictSide.Right),
                Left = CreatePasswordProtectionCommand(StrictSide.Left)
            };

            ContinuePasswordCommand = new BinauralCommand
            {
                Id = ContinuePasswordProtection,
                Right = CreatePasswordContinuationCommand(StrictSide.Right),
                Left = CreatePasswordContinuationCommand(StrictSide.Left)
            };

            // The label is built lazily, so it follows the checked state and the current language
            // every time it is shown.
            ActivatePasswordCommand.Left.SetResourceLabelDelegate(delegate { return string.Format(GetActivatePasswordLabel(), phoenixStringResolver.GetString(GetPasswordProtectionStatusKey(StrictSide.Left))); });
            ActivatePasswordCommand.Right.SetResourceLabelDelegate(delegate { return string.Format(GetActivatePasswordLabel(), phoenixStringResolver.GetString(GetPasswordProtectionStatusKey(StrictSide.Right))); });
        }

        /// <summary>
        /// Creates the password protection command.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <returns>Return password protection command.</returns>
        private IUICommand CreatePasswordProtectionCommand(StrictSide side)
        {
            // The command can always execute, but it is visible only while
            // IsActivatePasswordAvailable holds for its side.
            return new UICommand<bool?>(
                c => ExecuteActivatePasswordProtection(side, c),
                state => true,
                () => IsActivatePasswordAvailable(side));
        }

        /// <summary>
        /// Gets the password protection status key.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <returns>Return password protection status key.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = ApplicationCore.ApplicationCoreConsts.NotNullJustification)]
        private string GetPasswordProtectionStatusKey(StrictSide side)
        {
            return ActivatePasswordCommand[side].IsChecked
                ? "String.SaveAndExit.Command.ExpirationDate.Description.Active"
                : "String.SaveAndExit.Command.ExpirationDate.Description.NotActive";
        }

        /// <summary>
        /// Initializes the expiration date item.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = ApplicationCore.ApplicationCoreConsts.NotNullJustification)]
        private void InitializeExpirationDateItem()
        {
            var expirationDateFormat = phoenixStringResolver.GetString("String.SaveAndExit.Command.ExpirationDate.Label.Format(Value)");

            ExpirationDate = new BinauralUIData
            {
                Id = ExpirationDateId,
                Left = new UIDataItem { Label = string.Format(CultureInfo.InvariantCulture, expirationDateFormat, displayDateTimeProvider.Value.ToShortDateString(dueDate.Left, false)) },
                Right = new UIDataItem { Label = string.Format(CultureInfo.InvariantCulture, expirationDateFormat, displayDateTimeProvider.Value.ToShortDateString(dueDate.Right, false)) }
            };
        }

        /// <summary>
        /// Creates the password continuation command.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <returns>Return password continuation command.</returns>
        private IUICommand CreatePasswordContinuationCommand(StrictSide side)
        {
            return new UICommand<bool?>(
                c => ExecuteContinuePasswordProtection(side, c),
                state => CanExecutePasswordContinuation(side),
                () => true)
            {
                LabelKey = "String.SaveAndExit.Command.ContinuePasswordProtection.Label",
                IsChecked = CanExecutePasswordContinuation(side)
            };
        }

        /// <summary>
        /// Determines whether [is continue password available] [the specified side].
        /// </summary>
        /// <param name="side">The side.</param>
        /// <returns><c>true</c> if continue password is can be executed, otherwise <c>false</c>.</returns>
        private bool CanExecutePasswordContinuation(StrictSide side)
        {
            // Continuation is offered only while the original instrument date is still in the
            // future and differs from the date the preference would give. If the two were equal,
            // continuing would change nothing. A null initial date makes the comparisons false.
            if (initialInstrumentDueDate?.Value(side) > DateTime.Now
                && initialInstrumentDueDate?.Value(side) != preferenceDueDate)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Initializes the password hint item.
        /// </summary>
        private void InitializePasswordHintItem()
        {
            PasswordHint = new BinauralUIData
            {
                Id = PasswordHintId,
                Right = new UIDataItem
                {
                    LabelKey = "String.SaveAndExit.Command.PasswordHint.Label"
                },
                Left = new UIDataItem
                {
                    LabelKey = "String.SaveAndExit.Command.PasswordHint.Label"
                }
            };
        }

        /// <summary>
        /// Updates the state of the expanded.
        /// </summary>
        private void UpdateExpandedState()
        {
            // This only ever expands the section and never collapses it. It takes effect only when
            // the preference offers protection.
            if (!IsExpanded && protectionStatusDaysPreference != 0)
            {
                IsExpanded = true;
            }
        }

        /// <summary>
        /// Updates the availability.
        /// </summary>
        private void UpdateAvailability()
        {
            // The section stays visible when either side is already protected, even if the
            // preference has been turned off, so protection can still be removed.
            IsAvailable = protectionStatusDaysPreference != 0 || isDataProtectionEnabled.Left || isDataProtectionEnabled.Right;
        }

        /// <summary>
        /// Updates the state of the protection activation.
        /// </summary>
        private void UpdateProtectionActivation()
        {
            // Only sides that are currently available are updated, so a missing side keeps its
            // previous checked state.
            foreach (var side in selectionSupport.Value.AvailableSides)
            {
                ActivatePasswordCommand[side].IsChecked = isDataProtectionEnabled.Value(side);
            }
        }

        /// <summary>
        /// Updates the expiration date.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = ApplicationCore.ApplicationCoreConsts.NotNullJustification)]
        private void UpdateExpirationDate()
        {
            var expirationDateFormat = phoenixStringResolver.GetString("String.SaveAndExit.Command.ExpirationDate.Label.Format(Value)");

            foreach (var side in selectionSupport.Value.AvailableSides)
            {
                var expirationItem = ExpirationDate[side];
                // A side without protection keeps its last label, which is not cleared.
                if (isDataProtectionEnabled.Value(side))
                {
                    // DateConstants.MaxExpirationDate is shown as "never expires" rather than as a
                    // date.
                    if (dueDate.Value(side) == DateConstants.MaxExpirationDate)
                    {
                        expirationItem.Label = string.Format(CultureInfo.InvariantCulture, expirationDateFormat, phoenixStringResolver.GetString("String.SaveAndExit.Command.ExpirationDate.Description.NeverExpires"));
                    }
                    else
                    {
                        expirationItem.Label = string.Format(CultureInfo.InvariantCulture, expirationDateFormat, displayDateTimeProvider.Value.ToShortDateString(dueDate.Value(side), false));
                    }
                }
            }
        }

        /// <summary>
        /// Updates the password hint.
        /// </summary>
        private void UpdatePasswordHint()
        {
            foreach (var side in selectionSupport.Value.AvailableSides)
            {
                var passwordHintItem = PasswordHint[side];
                if (isDataProtectionEnabled.Value(side))
                {
                    // Both sides get the same hint, because the tooltip is read per session, not
                    // per side.
                    passwordHintItem.Description = passwordManager.PasswordTooltip(ActiveFittingSessionId);
                }
                else
                {
                    passwordHintItem.Description = string.Empty;
                }
            }
        }

        /// <summary>
        /// Executes the activate password protection.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <param name="state">The state.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = ApplicationCore.ApplicationCoreConsts.NotNullJustification)]
        private void ExecuteActivatePasswordProtection(StrictSide side, bool? state)
        {
            // A null state from the command means there is nothing to apply, so the instruments
            // are not touched.
            if (!state.HasValue)
            {
                return;
            }

            ActivatePasswordCommand[side].Refresh();

            // This local Sideable shadows the isDataProtectionEnabled field. The field is updated
            // only later, when Update runs.
            var isDataProtectionEnabled = new Sideable<bool>();
            isDataProtectionEnabled.Assign(side, state.Value);
            var otherSide = side.Flip();
            // The derived class chooses the other side's state. For example, it might mirror the
            // clicked side on linked fittings or keep the other side's own value.
            isDataProtectionEnabled.Assign(otherSide, GetProtectionStatus(otherSide, state.Value));

            passwordManager.SetPasswordDataToInstruments(ActiveFittingSessionId, isDataProtectionEnabled);
        }

        /// <summary>
        /// Executes the continue password protection command.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <param name="state">The state.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = ApplicationCore.ApplicationCoreConsts.NotNullJustification)]
        private void ExecuteContinuePasswordProtection(StrictSide side, bool? state)
        {
            if (!state.HasValue)
            {
                return;
            }

            var continueProtection = new Sideable<bool>();

            continueProtection.Assign(side, state.Value);
            var otherSide = side.Flip();
            continueProtection.Assign(otherSide, GetContinuePasswordStatus(otherSide, state.Value));

            // Recomputes dueDate for both sides first, so that the instruments receive the updated
            // dates.
            UpdateContinuePasswordStatus(continueProtection);

            passwordManager.SetPasswordDueDatesToInstruments(ActiveFittingSessionId, dueDate);

            // Only the labels are refreshed here. No PasswordProtectionActivationChangedEvent is
            // raised, so Update does not run.
            UpdateExpirationDate();
        }

        /// <summary>
        /// Determines whether [is activate password command enabled] [the specified side].
        /// </summary>
        /// <param name="side">The side.</param>
        /// <returns>
        /// <c>true</c> if is activate password is available, otherwise <c>false</c>.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = ApplicationCore.ApplicationCoreConsts.NotNullJustification)]
        private bool IsActivatePasswordAvailable(StrictSide side)
        {
            // A side needs an instrument, and either protection already on or a non-zero
            // preference day count.
            return selectionSupport.Value.HasInstrument(side) && (isDataProtectionEnabled.Value(side) || protectionStatusDaysPreference != 0);
        }

        /// <summary>
        /// Called when preferences changed.
        /// </summary>
        /// <param name="e">The <see cref="PreferenceChangedEvent" /> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = ApplicationCore.ApplicationCoreConsts.NotNullJustification)]
        private void OnPreferenceChanged(PreferenceChangedEvent e)
        {
            // Only the password and protection-status preferences matter here. A change to the
            // due-date preference does not trigger an update.
            if (protectionPasswordPath.Equals(e.Path) || protectionStatusPath.Equals(e.Path))
            {
                var isInstrumentUpdate = passwordManager.UpdatePasswordDataToInstrumentsIfEnabled<T>(ActiveFittingSessionId);
                // When the instruments were updated, this code assumes an activation-changed event
                // will follow and run Update. Otherwise the update is done directly here.
                if (!isInstrumentUpdate)
                {
                    Update();
                }
            }
        }

        /// <summary>
        /// Called when password protection status changed.
        /// </summary>
        /// <param name="eventData">The event data.</param>
        private void OnPasswordProtectionStatusChanged(PasswordProtectionActivationChangedEvent eventData)
        {
            Update();
        }

        /// <summary>
        /// Called when application language changed.
        /// </summary>
        /// <param name="e">The <see cref="ApplicationLanguageChangedEvent" /> instance containing the event data.</param>
        private void OnApplicationLanguageChanged(ApplicationLanguageChangedEvent e)
        {
            // Only the expiration labels are rebuilt here. The hint and expansion are handled by
            // OnLanguageChanged.
            UpdateExpirationDate();
        }
    }
}
