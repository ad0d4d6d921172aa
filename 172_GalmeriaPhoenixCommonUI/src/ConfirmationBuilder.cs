/*
 * Collects the settings for one confirmation dialog through chained calls that each return the
 * builder, then shows it with ShowModal or ShowNonModal. Commands arrive in three forms: an
 * id-to-Action dictionary, an id-to-Action<object> dictionary, and a sequence of IUICommand. Help,
 * suppress, checkbox and link options are appended to that sequence, while WithPrimaryOk and
 * WithSaveSupportFile add entries to the dictionary. Showing validates the settings and packs them
 * into a ConfirmationBuilderOutput whose ConfirmationData later feeds the dialog view model. It
 * then marks the primary list command and skips display when a stored suppress preference is set;
 * otherwise it hands the output to the display delegate given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.CommonUI
{
    class ConfirmationBuilder : IConfirmationBuilder
    {
        /// <summary>
        /// Kept so that SuppressDialog reads the checkbox state the user left on this same command
        /// when it runs.
        /// </summary>
        private IUICommand SuppressCommand { get; set; }

        /// <summary>
        /// The checkbox action reads IsChecked from the command held here at the moment the action
        /// runs.
        /// </summary>
        private IUICommand CheckboxCommand { get; set; }

        /// <summary>
        /// Both services are Lazy, so they are only created once a method actually needs a
        /// preference or a catalog command.
        /// </summary>
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<ICommandCatalog> commandCatalog;
        /// <summary>
        /// Holds the first dictionary passed in, or one created by WithSaveSupportFile. Later calls
        /// add their entries into that same object rather than replacing it.
        /// </summary>
        private IDictionary<string, Action> confirmationCommands;
        private IDictionary<string, Action<object>> confirmationCommandsWithPayload;
        /// <summary>
        /// Built up with Append, so it is a deferred sequence.
        /// WithCommands(IEnumerable&lt;IPhoenixCommand&gt;) replaces it outright, which drops any
        /// Help, suppress, checkbox or link entries appended before that call.
        /// </summary>
        private IEnumerable<IUICommand> confirmationCommandsList;
        private IEnumerable<IUICommand> radioButtonCommandsList;
        /// <summary>
        /// Stays null until ShowModal or ShowNonModal sets it, and ValidateModalState relies on
        /// that.
        /// </summary>
        private bool? isModal = null;
        private bool isTopMost;
        private Guid? confirmationId;
        private string viewName;
        private readonly Action<ConfirmationBuilderOutput> display;
        private Severity severity = Severity.Info;
        private IInlineBanner inlineBanner = null;
        private IInlineBanner bottomInlineBanner = null;
        private string headerKey;
        private string contentKey;
        private Func<string> headerResolver;
        private Func<string> contentResolver;
        private object state;
        private string primaryCommandId;
        private string suppressToken;
        /// <summary>
        /// Set by UseConfirmationView; ValidatePrimaryCommand refuses a primary command id once
        /// this is true.
        /// </summary>
        private bool defaultViewChanged = false;
        private readonly Severity[] allowedInlineBannerSeverities = { Severity.Error, Severity.Warning, Severity.Plausibility, Severity.Info };

        // The form ConfirmationService creates it in (the default view, how to display the output, the services)
        public ConfirmationBuilder(string defaultViewName, Action<ConfirmationBuilderOutput> display, Lazy<IPreferenceManager> preferenceManager, Lazy<ICommandCatalog> commandCatalog)
        {
            this.viewName = defaultViewName;
            this.display = display;
            this.preferenceManager = preferenceManager;
            this.commandCatalog = commandCatalog;
        }

        public IConfirmationBuilder AsTopMost()
        {
            isTopMost = true;
            return this;
        }

        public IConfirmationBuilder UseConfirmationView(string view)
        {
            viewName = view;
            defaultViewChanged = true;
            return this;
        }

        public IConfirmationBuilder WithCommands(IDictionary<string, Action> commands)
        {
            // Merges into the existing dictionary. When that dictionary is a Dictionary, a key
            // that is already present makes Add throw.
            if(confirmationCommands != null)
            {
                foreach (var command in commands)
                {
                    confirmationCommands.Add(command);
                }
            }
            else
            {
                confirmationCommands = commands;
            }
            return this;
        }

        public IConfirmationBuilder WithCommands(IDictionary<string, Action<object>> commands)
        {
            // Unlike the Action overload, this replaces any earlier payload dictionary instead of
            // merging with it.
            confirmationCommandsWithPayload = commands;
            return this;
        }

        public IConfirmationBuilder WithCommands(IEnumerable<IPhoenixCommand> commands)
        {
            // Items that are not IUICommand are dropped by OfType.
            confirmationCommandsList = commands.OfType<IUICommand>();
            return this;
        }

        public IConfirmationBuilder WithHelp(string helpId)
        {
            if (confirmationCommandsList == null)
            {
                confirmationCommandsList = new List<IUICommand>();
            }

            // The help command is looked up when WithHelp is called. Execute passes helpId as its
            // parameter, while CanExecute passes null.
            var helpCommand = commandCatalog.Value.GetCommand("OpenHelp");
            var uiCommand = new UICommand(
                    (Action)(() => { ((ICommand)helpCommand)?.Execute(helpId); }),
                    (Func<bool>)(() => { return ((ICommand)helpCommand).CanExecute(null); }))
                {
                    Id = "Help",
                    LabelKey = "String.Common.Command.Help.Label"
            };

            confirmationCommandsList = confirmationCommandsList.Append(uiCommand);
            return this;
        }

        public IConfirmationBuilder WithSuppressCommand(string token)
        {
            if (confirmationCommandsList == null)
            {
                confirmationCommandsList = new List<IUICommand>();
            }

            // Remembered so that ShouldSuppress can check the same preference when Show runs.
            suppressToken = token;

            SuppressCommand = new UICommand(() => SuppressDialog(GetSuppressPath(token)))
            {
                Id = "SuppressDialog",
                LabelKey = "String.Common.Command.SuppressDialog.Label",
                IsChecked = preferenceManager.Value.GetPreference<bool>(GetSuppressPath(token))
            };
            confirmationCommandsList = confirmationCommandsList.Append(SuppressCommand);
            return this;
        }

        public IConfirmationBuilder WithCheckboxOption(string labelKey, Action<bool> action, bool isChecked)
        {
            if (confirmationCommandsList == null)
            {
                confirmationCommandsList = new List<IUICommand>();
            }

            // The action gets CheckboxCommand.IsChecked as it stands when the command runs, not
            // the isChecked value passed in here.
            var uiCommand = new UICommand(() => action.Invoke(CheckboxCommand.IsChecked))
                {
                    Id = "AdditionalOption",
                    LabelKey = labelKey,
                    IsChecked = isChecked
                };

            CheckboxCommand = uiCommand;
            confirmationCommandsList = confirmationCommandsList.Append(CheckboxCommand);
            return this;
        }

        public IConfirmationBuilder MakePrimary(string commandId)
        {
            primaryCommandId = commandId;
            return this;
        }

        public IConfirmationBuilder WithPrimaryOk()
        {
            primaryCommandId = "Ok";

            // Goes through WithCommands, so a no-op "Ok" is merged into any dictionary already
            // set. Calling this twice would add the same key twice.
            return WithCommands(new Dictionary<string, Action>
            {
                {"Ok", () => { } }
            });
        }

        private void SuppressDialog(PreferencePath path)
        {
            // Stores the current tick state; the next Show with the same token reads it back in
            // ShouldSuppress.
            preferenceManager.Value.SetPreference(path, SuppressCommand.IsChecked);
        }

        public IConfirmationBuilder WithLink(string labelKey, string link)
        {
            if (confirmationCommandsList == null)
            {
                confirmationCommandsList = new List<IUICommand>();
            }

            // Unlike WithHelp, the OpenWebsite command is fetched from the catalog each time the
            // link runs.
            var uiCommand = new UICommand(()
                                              => ((ICommand)commandCatalog.Value.GetCommand("OpenWebsite")).Execute(link))
                {
                    Id = "Link",
                    LabelKey = labelKey
                };

            confirmationCommandsList = confirmationCommandsList.Append(uiCommand);

            return this;
        }

        public IConfirmationBuilder WithSaveSupportFile()
        {
            if (confirmationCommands == null)
            {
                confirmationCommands = new Dictionary<string, Action>();
            }

            // Added with Add, so a second call hits the duplicate-key rule. The catalog command is
            // only resolved when the button runs.
            confirmationCommands.Add("SaveSupportFile", () => ((ICommand)commandCatalog.Value.GetCommand("SaveSupportFile")).Execute(null));

            return this;
        }

        public IConfirmationBuilder WithTitleAndContent(Func<string> title, Func<string> content)
        {
            // Resolvers and keys are stored separately and both passed on; the dialog view model
            // uses a resolver in preference to its key.
            headerResolver = title;
            contentResolver = content;
            return this;
        }

        public IConfirmationBuilder WithTitleAndContentKeys(string titleKey, string contentKey)
        {
            headerKey = titleKey;
            this.contentKey = contentKey;
            return this;
        }

        public IConfirmationBuilder WithSeverity(Severity severity)
        {
            this.severity = severity;
            return this;
        }

        public IConfirmationBuilder WithState(object state)
        {
            this.state = state;
            return this;
        }

        public IConfirmationBuilder WithToken(Guid token)
        {
            // Becomes the Token of the output; without this call the Token stays null.
            confirmationId = token;
            return this;
        }

        public IConfirmationBuilder WithInlineBanner(Galmeria.Phoenix.Application.ApplicationCore.Severity severity, string messageKey)
        {
            inlineBanner = new InlineBanner{Severity = severity, LabelKey = messageKey};
            return this;
        }

        public IConfirmationBuilder WithBottomInlineBanner(Galmeria.Phoenix.Application.ApplicationCore.Severity severity, string messageKey)
        {
            bottomInlineBanner = new InlineBanner { Severity = severity, LabelKey = messageKey };
            return this;
        }

        public IConfirmationBuilder WithRadioButtons(IEnumerable<IPhoenixCommand> commands)
        {
            // A null argument leaves the radio button list null rather than empty.
            radioButtonCommandsList = commands?.OfType<IUICommand>();
            return this;
        }

        public void ShowModal()
        {
            isModal = true;
            Show();
        }

        public void ShowNonModal()
        {
            isModal = false;
            Show();
        }

        private void Show()
        {
            // Runs first, so invalid settings throw before anything is built, marked, checked for
            // suppression or displayed.
            ValidateBeforeShow();

            // The output refers to the builder's collections rather than snapshots, so marking the
            // primary command afterwards is still seen through CommandsList.
            var output = new ConfirmationBuilderOutput
            {
                Data = new ConfirmationData()
                {
                    Commands = confirmationCommands,
                    CommandsWithPayload = confirmationCommandsWithPayload,
                    CommandsList = confirmationCommandsList,
                    HeaderKey = headerKey,
                    ContentKey = contentKey,
                    ContentResolver = contentResolver,
                    HeaderResolver = headerResolver,
                    IsTopmost = isTopMost,
                    Severity = severity,
                    InlineBanner = inlineBanner,
                    BottomInlineBanner = bottomInlineBanner,
                    PrimaryCommandId = primaryCommandId,
                    OptionsCommands = radioButtonCommandsList
                },
                ViewName = viewName,
                Token = confirmationId,
                IsModal = isModal.Value,
                State = state
            };

            // Only list commands are marked here; dictionary commands get IsPreferred later in the
            // view model through PrimaryCommandId.
            MarkUiCommandAsPrimaryIfNeeded();

            // A suppressed dialog is still validated, but it is never displayed and none of its
            // commands run.
            if (ShouldSuppress())
            {
                return;
            }

            display(output);
        }

        private bool ShouldSuppress()
        {
            // For example, token "X" reads the bool stored at Category "SuppressDialog", Element
            // "X", and a true value skips the dialog.
            return suppressToken != null && preferenceManager.Value.GetPreference<bool>(GetSuppressPath(suppressToken));
        }

        private void MarkUiCommandAsPrimaryIfNeeded()
        {
            var command = confirmationCommandsList?.FirstOrDefault(x => x.Id == primaryCommandId);
            if (command != null)
            {
                command.IsPreferred = true;
            }
        }

        private void ValidateBeforeShow()
        {
            ValidateModalState();
            ValidateInlineBanners();
            ValidatePrimaryCommand();
        }

        private void ValidateModalState()
        {
            if (!isModal.HasValue)
            {
                throw new InvalidOperationException("Modal state must be set before Show() is called.");
            }
        }

        private void ValidateInlineBanners()
        {
            // && binds tighter than ||, so each banner is checked only when it is set. Any
            // severity outside the four allowed values throws.
            if (inlineBanner != null && !allowedInlineBannerSeverities.Contains(inlineBanner.Severity)
                || bottomInlineBanner != null && !allowedInlineBannerSeverities.Contains(bottomInlineBanner.Severity))
            {
                throw new InvalidOperationException("You used not allowed Inline banner severity");
            }
        }

        private void ValidatePrimaryCommand()
        {
            // With no primary id there is nothing to check, even when a custom view is used.
            if (string.IsNullOrEmpty(primaryCommandId))
            {
                return;
            }

            // This throws even if the named command exists, because a custom view must choose its
            // own primary command.
            if (defaultViewChanged)
            {
                throw new InvalidOperationException($"You marked '{primaryCommandId}' command Id as primary, but also custom view is defined. We do not allow this, primary command should be defined in view or in associated view model.");
            }

            // Only list ids and dictionary keys count; payload-dictionary keys and radio buttons
            // do not. For example, list [Help] with dictionary {Ok, Cancel} and primary "Yes"
            // throws, listing "Help,Ok,Cancel".
            IEnumerable<string> registeredCommandsIds = new List<string>();
            if (confirmationCommandsList != null)
            {
                registeredCommandsIds = registeredCommandsIds.Concat(confirmationCommandsList.Select(x => x.Id));
            }
            if(confirmationCommands != null)
            {
                registeredCommandsIds = registeredCommandsIds.Concat(confirmationCommands.Select(x => x.Key));
            }

            if (!registeredCommandsIds.Distinct().Contains(primaryCommandId))
            {
                throw new InvalidOperationException($"You marked '{primaryCommandId}' command Id as primary, but there is no such command. Commands available: {string.Join(",", registeredCommandsIds)}");
            }
        }

        private PreferencePath GetSuppressPath(string token)
        {
            // The path depends only on the token, so every dialog built with the same token shares
            // one suppress setting.
            return new PreferencePath
            {
                Category = "SuppressDialog",
                Element = token
            };
        }
    }

    /// <summary>
    /// Passed to the display delegate. Alongside the dialog data it carries the view name, the
    /// optional token, the modality and the caller's state object.
    /// </summary>
    class ConfirmationBuilderOutput
    {
        public ConfirmationData Data { get; set; }
        public Guid? Token { get; set; }
        public string ViewName { get; set; }
        public bool IsModal { get; set; }
        public object State { get; set; }
    }

    internal class ConfirmationData : IConfirmationData
    {
        public string ContentKey { get; set; }
        public string HeaderKey { get; set; }
        public Func<string> HeaderResolver { get; set; }
        public Func<string> ContentResolver { get; set; }
        public IDictionary<string, Action> Commands { get; set; }
        public IDictionary<string, Action<object>> CommandsWithPayload { get; set; }
        public IEnumerable<IUICommand> CommandsList { get; set; }
        public Severity Severity { get; set; }
        public IInlineBanner InlineBanner { get; set; }
        public IInlineBanner BottomInlineBanner { get; set; }
        public bool IsTopmost { get; set; }
        /// <summary>
        /// Show never sets this, so it stays null, and the dialog's Close then sets DialogResult to
        /// true.
        /// </summary>
        public string DefaultKeyCommandOnClose { get; set; }
        public string PrimaryCommandId { get; set; }
        public IEnumerable<IUICommand> OptionsCommands { get; set; }
    }
}
