using System.Linq;
using System.Collections.Generic;
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI
{
    public class ConfirmationDialogMessageRefreshSuggestedUiEvent : PhoenixEvent<ConfirmationDialogMessageRefreshSuggestedUiEvent>
    {
    }

    /// <summary>
    /// Base class for simple confirmation dialogs
    /// </summary>
    [Export(new[] { typeof(ConfirmationDialogViewModelBase) }, IsSingleton = false)]
    public class ConfirmationDialogViewModelBase : PhoenixViewModelBase, ICommandsMapper, IDesiredViewName
    {
        // With the ConfirmationWithOpenFeedback toggle on, these ids do not close the dialog, so
        // help or a link can open while it stays visible.
        private readonly string[] commandsWhichShouldNotCloseDialog = { "OpenUrl", "Help" };

        public ConfirmationDialogViewModelBase()
        {
        }

        /// <summary>
        /// A confirmation whose view model reaches the application's catalogs, event aggregator and strings.
        /// </summary>
        public ConfirmationDialogViewModelBase(IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
        }

        /// <summary>
        /// Determines whether specific button should be recognized as cancel button
        /// </summary>
        protected virtual bool AutomaticallyHookCancelButton { get { return true; } }

        /// <summary>
        /// Cancel command id.
        /// </summary>
        protected virtual string CancelCommandId { get { return "Cancel"; } }

        /// <summary>
        /// Localization key for dialog title
        /// </summary>
        protected string TitleKey { get; set; }

        /// <summary>
        /// Localization key for dialog content
        /// </summary>
        protected string ContentKey { get; set; }

        /// <summary>
        /// Dynamic title resolver, has priority over TitleKey
        /// </summary>
        protected Func<string> TitleResolver { get; set; }

        /// <summary>
        /// Dynamic content resolver, has priority over ContentKey
        /// </summary>
        protected Func<string> ContentResolver { get; set; }

        /// <summary>
        /// Default close command id when you close dialog with 'X' button (command is needed for closing with 'X' button)
        /// </summary>
        protected string DefaultKeyCommandOnClose { get; set; }

        // List commands go in first so that dictionary entries with the same id attach to them
        // instead of making duplicate buttons.
        internal virtual void InitializeConfirmation(IConfirmationData data)
        {
            if (data != null)
            {
                if (data.CommandsList != null)
                {
                    Commands.AddRange(data.CommandsList);
                }

                // The payload dictionary is not passed on and is ignored here.
                InitializeConfirmationCommands(data.Commands, null, data.PrimaryCommandId);
                InitializeConfirmationContent(data.HeaderKey, data.ContentKey, data.Severity, data.HeaderResolver, data.ContentResolver, data.IsTopmost, data.DefaultKeyCommandOnClose, data.InlineBanner, data.BottomInlineBanner);

                if(data.OptionsCommands != null)
                {
                    OptionsCommands.AddRange(data.OptionsCommands);
                }
            }
        }

        /// <summary>
        /// Radiobuttons type commands
        /// </summary>
        [ObservableProperty]
        public UICollection<IUICommand> OptionsCommands { get; set; }

#if WINDOWS
        /// <summary>
        /// The dialog's mini banners (179's ReprescribeSettingsViewModel adds and clears them; the dialog view's MiniBanners).
        /// </summary>
        public UICollection<IMiniBanner> MiniBanners { get; } = new UICollection<IMiniBanner>();
#endif

        /// <summary>
        /// Cancel button command (initialized automatically)
        /// </summary>
        [ObservableProperty]
        public IUICommand CancelCommand { get; set; }

        /// <summary>
        /// Determines whether dialog can be cancelled initialized automatically while invoking InitializeConfirmationCommands)
        /// </summary>
        [ObservableProperty]
        public bool CanCancel { get; set; }

        /// <summary>
        /// Localized title - implements Title property from BindableBase and overrides its behavior (because title can be also defined by TitleKey or TitleResolver)
        /// </summary>
        [LanguageChangeAware]
        public override string Title
        {
            get
            {
                // A resolver takes priority over a key; with neither set the title is null.
                if (TitleResolver == null && string.IsNullOrEmpty(TitleKey))
                {
                    return null;
                }

                if (TitleResolver == null)
                {
                    return GetLocalizedString(TitleKey);
                }

                return TitleResolver();
            }
        }

        /// <summary>
        /// Localized content (usually content is just a string, but it can be everything, i.e. layout or phoenix view)
        /// </summary>
        [LanguageChangeAware]
        public virtual object Content
        {
            get
            {
                if (ContentResolver == null && string.IsNullOrEmpty(ContentKey))
                {
                    return null;
                }

                if (ContentResolver == null)
                {
                    return GetLocalizedString(ContentKey);
                }

                return ContentResolver();
            }
        }

        /// <summary>
        /// Dialog severity
        /// </summary>
        [ObservableProperty(NotifyOnChange = false)]
        public Severity Severity { get; protected set; }

        [ObservableProperty(NotifyOnChange = false)]
        public bool IsTopmost { get; protected set; }

        public string DesiredViewName { get; set; }

        protected virtual void InitializeConfirmationCommands(IDictionary<string, System.Action> actionsMapping, IDictionary<string, Func<bool>> canExecutes = null, string primaryCommandId = null)
        {
            MapCommandsWithUserDefinedActionsInternal(actionsMapping, closeDialogOnEachCommand: true, canExecutes: canExecutes, primaryCommandId: primaryCommandId);
        }

        public void MapCommandsWithUserDefinedActions(IDictionary<string, System.Action> actionsMapping, IDictionary<string, Action<object>> objectActionsMapping = null, IDictionary<string, Func<bool>> canExecutes = null)
        {
            if (objectActionsMapping != null)
            {
                foreach (var action in objectActionsMapping)
                {
                    if (Commands.SingleOrDefault(c => c.Id == action.Key) is UICommand command)
                    {
                        command.RegisterAction(new RelayCommand<object>(action.Value), ExecutionOrder.After);
                    }
                    else
                    {
                        Commands.Add(new UICommand<object>(action.Value)
                        {
                            LabelKey = string.Format(System.Globalization.CultureInfo.InvariantCulture, "String.Common.Command.{0}.Label", action.Key),
                            Id = action.Key
                        });
                    }
                }
            }

            MapCommandsWithUserDefinedActionsInternal(actionsMapping, closeDialogOnEachCommand: true, canExecutes: canExecutes);
        }

        /// <summary>
        /// Maps user defined actions with Commands, optionally adds Close action for each Command.
        /// </summary>
        /// <param name="actionsMapping">Mapping CommandId->UserAction</param>
        /// <param name="closeDialogOnEachCommand">Whether Close action should be added to each command</param>
        /// <param name="createCommandsIfDoNotExist">If user defined action has no know command assigned it results in creating it in dialog</param>
        /// <param name="canExecutes">Optional mapping CommandId->CanExecute</param>
        protected void MapCommandsWithUserDefinedActionsInternal(IDictionary<string, Action> actionsMapping, bool closeDialogOnEachCommand, bool createCommandsIfDoNotExist = true, IDictionary<string, Func<bool>> canExecutes = null, string primaryCommandId = null)
        {
            if (actionsMapping != null)
            {
                foreach (var action in actionsMapping)
                {
                    // SingleOrDefault throws if two commands share this id.
                    var command = Commands.SingleOrDefault(c => c.Id == action.Key) as UICommand;
                    var canExecute = canExecutes != null && canExecutes.ContainsKey(action.Key) ? canExecutes[action.Key] : null;

                    if (command != null)
                    {
                        if (canExecute != null)
                        {
                            // User actions run after the command's own action;
                            // AddCloseForEachCommands puts Close before both.
                            command.RegisterAction(action.Value, canExecute, ExecutionOrder.After);
                        }
                        else
                        {
                            command.RegisterAction(action.Value, ExecutionOrder.After);
                        }

                        MarkCommandAsPreferredIfCommandIdMatches(command, primaryCommandId);
                    }
                    else if (createCommandsIfDoNotExist)
                    {
                        // Example: key "Cancel" gives the label key
                        // "String.Common.Command.Cancel.Label".
                        var labelKey = string.Format(System.Globalization.CultureInfo.InvariantCulture, "String.Common.Command.{0}.Label", action.Key);

                        if (canExecute != null)
                            Commands.Add(new UICommand(action.Value, canExecute)
                        {
                            LabelKey = labelKey,
                            Id = action.Key,
                            IsPreferred = action.Key == primaryCommandId
                        });
                        else
                            Commands.Add(new UICommand(action.Value)
                            {
                                LabelKey = labelKey,
                                Id = action.Key,
                                IsPreferred = action.Key == primaryCommandId
                            });
                    }
                }
            }

            // Close is added to every command in the collection, including ones added earlier from
            // CommandsList, not only the mapped ones.
            if (closeDialogOnEachCommand)
            {
                AddCloseForEachCommands(canExecutes);
            }
        }

        protected void AddCloseForEachCommands(IDictionary<string, Func<bool>> canExecutes)
        {
            foreach (var command in Commands)
            {
                var castedCommand = command as UICommand;
                // When the toggle is off, Help and OpenUrl also close the dialog.
                if (IsFeatureEnabled(FeatureName.ConfirmationWithOpenFeedback))
                {
                    if (commandsWhichShouldNotCloseDialog.Contains(castedCommand?.Id))
                    {
                        continue;
                    }
                }

                var canExecute = canExecutes != null && canExecutes.ContainsKey(command.Id) ? canExecutes[command.Id] : null;

                if (canExecute != null)
                {
                    // Commands that are not UICommand are skipped through the null-conditional
                    // call and get no Close action.
                    castedCommand?.RegisterAction(Close, canExecute, ExecutionOrder.Before);
                }
                else
                {
                    castedCommand?.RegisterAction(Close, ExecutionOrder.Before);
                }
            }
        }

        protected virtual void InitializeConfirmationContent(string headerResourceKey, string contentResourceKey, Severity severity, Func<string> headerStringResolver, Func<string> contentStringResolver, bool isTopmost, string defaultKeyCommandOnClose, IInlineBanner inlineBanner, IInlineBanner bottomInlineBanner)
        {
            TitleKey = headerResourceKey;
            ContentKey = contentResourceKey;
            Severity = severity;
            TitleResolver = headerStringResolver;
            ContentResolver = contentStringResolver;
            IsTopmost = isTopmost;
            DefaultKeyCommandOnClose = defaultKeyCommandOnClose;
            InlineBanner = inlineBanner;
            BottomInlineBanner = bottomInlineBanner;
        }

        // Keeps CancelCommand and CanCancel matched to whether a command with CancelCommandId is
        // present.
        private void OnCommandsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (AutomaticallyHookCancelButton)
            {
                //search cancel command   
                var cancelCommand = Commands.FirstOrDefault(c => c.Id == CancelCommandId);

                if (cancelCommand != null)
                {
                    CanCancel = true;
                    CancelCommand = cancelCommand;
                }
                else
                {
                    CanCancel = false;
                    CancelCommand = null;
                }
            }
        }

        protected virtual void Close()
        {
            // A close with a set DefaultKeyCommandOnClose ends with DialogResult false;
            // otherwise the dialog closes with true.
            if (!string.IsNullOrEmpty(DefaultKeyCommandOnClose))
            {
                DialogResult = false;
            }
            else
            {
                DialogResult = true;
            }
        }

        public override bool TryClose()
        {
            // Closing with the X button runs the DefaultKeyCommandOnClose command, whose
            // registered Close action ends the dialog.
            var command = string.IsNullOrEmpty(DefaultKeyCommandOnClose) ? null : Commands.FirstOrDefault(c => c.Id == DefaultKeyCommandOnClose);

            // If no command matches DefaultKeyCommandOnClose, only DialogResult is set.
            if (command != null)
            {
                command.Execute(null);
            }
            else
            {
                Close();
            }

            return true;
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<ConfirmationDialogMessageRefreshSuggestedUiEvent>(OnConfirmationDialogMessageRefreshSuggested);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<ConfirmationDialogMessageRefreshSuggestedUiEvent>(OnConfirmationDialogMessageRefreshSuggested);
        }

        private void OnConfirmationDialogMessageRefreshSuggested(ConfirmationDialogMessageRefreshSuggestedUiEvent e)
        {
            // Content is read again when it is next displayed, so resolvers can supply updated
            // text.
            RaisePropertyChanged(nameof(Content), nameof(OnConfirmationDialogMessageRefreshSuggested));
        }

        private static void MarkCommandAsPreferredIfCommandIdMatches(UICommand command, string primaryCommandId)
        {
            if (command.Id == primaryCommandId)
            {
                command.IsPreferred = true;
            }
        }
    }
}
