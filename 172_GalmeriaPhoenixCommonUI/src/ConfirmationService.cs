/*
 * Shows confirmation dialogs by name. Each request first asks the controller whether that
 * confirmation may be shown. It then, on the UI thread, builds the view through its factory, hands
 * the commands and text settings to whatever kind of view model the view carries, and asks the
 * controller to activate it in the factory's host view. The public RequestConfirmation overloads
 * and the fluent builder all lead into one of two private ShowConfirmation methods: one for plain
 * actions and one for actions that take a payload. When showing the unhandled-exception dialog
 * fails, a plain message box is shown instead.
 */
namespace Galmeria.Phoenix.CommonUI;

using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

[Export(typeof(IConfirmationService), IsSingleton = true)]
public class ConfirmationService:IConfirmationService,ILoggable
{
    /// <summary>
    /// View name used by Builder and by every overload that takes no confirmation name.
    /// </summary>
    private const string DefaultConfirmationView = "ConfirmationDialog";

    private readonly IConfirmationController controller;
    private readonly IViewFactoryCatalog viewFactoryCatalog;
    /// <summary>
    /// The preference manager and command catalog stay lazy here, since this class only passes them
    /// on to each new builder.
    /// </summary>
    private readonly Lazy<IPreferenceManager> preferenceManager;
    private readonly Lazy<ICommandCatalog> commandCatalog;
    private readonly IDispatcher dispatcher;
    /// <summary>
    /// Set only from the optional constructor argument, so it stays null when no logger is
    /// supplied.
    /// </summary>
    public ILogging? Logging { get; private set; }

    [ImportingConstructor]
    public ConfirmationService(IConfirmationController controller,
                               IViewFactoryCatalog viewFactoryCatalog,
                               IDispatcher dispatcher,
                               Lazy<IPreferenceManager> preferenceManager,
                               Lazy<ICommandCatalog> commandCatalog, [Instance(IsOptional = true)] ILogging<ConfirmationService>? logging = null)
    {
        this.controller = controller;
        this.viewFactoryCatalog = viewFactoryCatalog;
        this.dispatcher = dispatcher;
        Logging = logging;
        this.preferenceManager = preferenceManager;
        this.commandCatalog = commandCatalog;
    }




        /// <summary>
        /// Gives each caller a new builder that carries the default view name and calls
        /// DisplayConfirmation as its render step, so builder output ends in the same display path
        /// as the overloads.
        /// </summary>
        public IConfirmationBuilder Builder()
        {
            Action<ConfirmationBuilderOutput> renderOutput = this.DisplayConfirmation;
            return new ConfirmationBuilder(DefaultConfirmationView, renderOutput, preferenceManager, commandCatalog);
        }

        private void DisplayConfirmation(ConfirmationBuilderOutput input)
        {
            // Payload commands take the Action<object> path, which uses only the view name and
            // modality. Header, content, severity, state, token and banners set on the builder are
            // not passed along in that case.
            if (input.Data.CommandsWithPayload != null)
            {
                this.ShowConfirmation(input.ViewName, input.IsModal, input.Data.CommandsWithPayload);
            }
            else
            {
                this.ShowConfirmation(input.ViewName,
                                     input.IsModal,
                                     input.Data.Commands,
                                     input.Data.CommandsList,
                                     input.Data.HeaderKey,
                                     input.Data.ContentKey,
                                     input.Data.Severity,
                                     input.Data.HeaderResolver,
                                     input.Data.ContentResolver,
                                     input.Data.IsTopmost,
                                     input.State,
                                     input.Token,
                                     inlineBanner: input.Data.InlineBanner,
                                     bottomInlineBanner: input.Data.BottomInlineBanner,
                                     primaryCommandId: input.Data.PrimaryCommandId,
                                     optionsCommands: input.Data.OptionsCommands);
            }
        }

        /// <summary>
        /// Closing is marshalled to the UI thread the same way showing is, and the token array is
        /// forwarded unchanged.
        /// </summary>
        public void CloseConfirmations(params Guid[] tokens)
        {
            this.InvokeOnUi(() => this.controller.CloseConfirmations(tokens));
        }


        public void RequestConfirmation(string confirmationName, IDictionary<string, Action<object>> commands, bool isModal = true)
        {
            this.ShowConfirmation(confirmationName, isModal, commands);
        }

        /// <summary>
        /// Passes no command list, header key or content key, and leaves severity at Information
        /// with no token.
        /// </summary>
        public void RequestConfirmation(string confirmationName, IDictionary<string, Action> commands, bool isModal = true)
        {
            ShowConfirmation(confirmationName, isModal, commands, commandsList: null, null, null);
        }

        /// <summary>
        /// The token becomes the dialog's desired view name, and defaultKeyCommandOnClose defaults
        /// to the text "Cancel" taken from nameof(BuiltinCommandId.Cancel).
        /// </summary>
        public void RequestConfirmation(string confirmationName, IDictionary<string, Action> commands, Guid token, string defaultKeyCommandOnClose = nameof(BuiltinCommandId.Cancel), bool isModal = true)
        {
            ShowConfirmation(confirmationName, isModal, commands, commandsList: null, null, null, token: token, defaultKeyCommandOnClose: defaultKeyCommandOnClose);
        }

        public void RequestConfirmation(string confirmationName, IDictionary<string, Action> commands, object state, bool isModal = true)
        {
            ShowConfirmation(confirmationName, isModal, commands, state: state);
        }

        public void RequestConfirmation(string confirmationName, IDictionary<string, Action> commands, string headerKey, string contentKey, bool isModal = true, Severity severity = Severity.Information)
        {
            ShowConfirmation(confirmationName, isModal, commands, headerKey: headerKey, contentKey: contentKey, severity: severity);
        }

        public void RequestConfirmation(string confirmationName, IDictionary<string, Action> commands, Severity severity, bool isModal = true)
        {
            ShowConfirmation(confirmationName, isModal, commands, severity: severity);
        }

        /// <summary>
        /// Delegates with Information severity and isTopmost set to false.
        /// </summary>
        public void RequestConfirmation(IDictionary<string, Action> commands, string headerKey, string contentKey, bool isModal = true)
        {
            RequestConfirmation(commands, headerKey, contentKey, Severity.Information, isModal, false);
        }

        public void RequestConfirmation(IDictionary<string, Action> commands, string headerKey, string contentKey, Severity severity, bool isModal = true, bool isTopmost = false)
        {
            ShowConfirmation(DefaultConfirmationView, isModal, commands, severity: severity, isTopmost: isTopmost, headerKey: headerKey, contentKey: contentKey);
        }

        /// <summary>
        /// Header and content come only from the resolvers, and both keys stay null.
        /// </summary>
        public void RequestConfirmation(IDictionary<string, Action> commands, Func<string> headerResolver, Func<string> contentResolver, Severity severity, bool isModal = true)
        {
            ShowConfirmation(DefaultConfirmationView, isModal, commands, severity: severity, headerResolver: headerResolver, contentResolver: contentResolver);
        }

        /// <summary>
        ///     Shows unhandled exception view through the application's dialog system.
        /// </summary>
        /// <returns>true if user wish to cancel exception and continue working with the application</returns>
        public bool ShowUnhandledExceptionView()
        {
            try
            {
                // Both command lambdas capture result, and whichever runs before
                // RequestConfirmation returns sets it: "Ok" gives false, "Cancel" gives true, and
                // if no command ran the value stays false.
                bool result = false;
                Dictionary<string, Action> confirmationCommands = new Dictionary<string, Action>
                {
                    ["Ok"] = () =>
                    {
                        result = false;
                    },
                    ["Cancel"] = () =>
                    {
                        result = true;
                    }
                };
                RequestConfirmation("UnhandledExceptionView", confirmationCommands, isModal: true);
                return result;
            }
            catch (Exception ex)
            {
                // Any exception while building or showing the dialog is logged, and the answer
                // from the plain message box becomes the result.
                this.Log().Error("Exception occurred while showing unhandled exception dialog.", ex);
                return ShowUnhandledExceptionPlainMessage();
            }
        }

        /// <param name="commandsList">Mutually exclusive with <paramref name="commands"/>. May be null. Allows finer control over commands, including <see cref="IUICommand.IsDefault"/> etc</param>
        /// <param name="headerResolver">if not null, used for resolving <paramref name="headerKey"/> near time of rendering</param>
        /// <param name="contentResolver">if not null, used for resolving <paramref name="contentKey"/> near time of rendering</param>
        private void ShowConfirmation(string confirmationName,
                                      bool isModal,
                                      IDictionary<string, Action>? commands = null,
                                      IEnumerable<IUICommand>? commandsList =null,
                                      string? headerKey = null,
                                      string? contentKey = null,
                                      Severity severity = Severity.Information,
                                      Func<string?>? headerResolver = null,
                                      Func<string?>? contentResolver = null,
                                      bool isTopmost = false,
                                      object? state = null,
                                      Guid? token = default,
                                      string? defaultKeyCommandOnClose = null,
                                      IInlineBanner? inlineBanner = null,
                                      IInlineBanner? bottomInlineBanner = null,
                                      string? primaryCommandId = null,
                                      IEnumerable<IUICommand>? optionsCommands = null)
        {
            // A refused confirmation returns silently: no view is built and no command runs.
            if (this.controller.CanShowConfirmation(confirmationName) == false)
            {
                return;
            }
            this.InvokeOnUi(() =>
            {
                IViewFactory viewFactory = this.viewFactoryCatalog[confirmationName];
                // State is handed to the view constructor here, while the payload variant below
                // passes null instead.
                IView view = viewFactory.Constructor(confirmationName, state, null);

				//If supplied, hand over guid of token
				var desiredViewNameProvider = view.ViewModel as IDesiredViewName;
				if (desiredViewNameProvider != null)
                {
					// A supplied token is used as the name; otherwise a fresh Guid is generated,
					// so every name-aware view model gets a distinct name.
					var desiredViewName = token != null ? token.Value.ToString() : Guid.NewGuid().ToString(); 

					desiredViewNameProvider.DesiredViewName = desiredViewName;
					this.Log().Debug("Assigned confirmation token: " + desiredViewName);
				}

				// A token the view model cannot accept is only logged, and the dialog is still
				// shown without that name.
				if (token != null && desiredViewNameProvider == null)
				{
					this.Log().Error($"Error: confirmation {confirmationName} ({view.GetType().FullName}) does not support Guid tokens.");

				}

				// The data is built for every view but is read only by the two
				// InitializeConfirmation branches below.
				var confirmationData = new ConfirmationData
                {
                    Commands = commands,
                    CommandsList = commandsList,
                    HeaderKey = headerKey,
                    ContentKey = contentKey,
                    Severity = severity,
                    HeaderResolver = headerResolver,
                    ContentResolver = contentResolver,
                    IsTopmost = isTopmost,
                    DefaultKeyCommandOnClose = defaultKeyCommandOnClose,
                    InlineBanner = inlineBanner,
                    BottomInlineBanner = bottomInlineBanner,
                    PrimaryCommandId = primaryCommandId,
                    OptionsCommands = optionsCommands
                };

                // ExtendedConfirmationViewModel derives from ConfirmationDialogViewModelBase, so
                // it is tested first, and both branches give the view model the whole data set.
                if (view.ViewModel is ExtendedConfirmationViewModel extendedViewModel)
                {
                    extendedViewModel.InitializeConfirmation(confirmationData);
                }
                else if (view.ViewModel is ConfirmationDialogViewModelBase plainViewModel)
                {
                    plainViewModel.InitializeConfirmation(confirmationData);
                }
                else if (view.ViewModel is ICommandsMapper mapper)
                {
                    // A mapper view model receives only the plain command dictionary; the command
                    // list, texts, severity and banners are not used for it.
                    mapper.MapCommandsWithUserDefinedActions(commands, null, null);
                }
                else
                {
                    // Support for mapping IUICommand.IsPreferred to a command ID in this custom view model
                    if (view.ViewModel is PhoenixViewModelBase phoenixViewModelBase)
                    {
                        // Matches by Id against primaryCommandId. When that is null, only a
                        // command whose Id is also null gets marked, and when nothing matches,
                        // every command is left as it is.
                        var preferredCommand = phoenixViewModelBase.Commands.FirstOrDefault(x => x.Id == primaryCommandId);
                        if (preferredCommand != null)
                        {
                            preferredCommand.IsPreferred = true;
                        }
                    }
                }

                // Activation comes last, so the view model is fully set up before the controller
                // receives the view.
                this.controller.ActivateConfirmation(view, viewFactory.HostViewName, isModal);
            });
        }

        /// <summary>
        /// In the payload variant the view is constructed with no state, and only a view model
        /// implementing ICommandsMapper receives the commands; any other view model is activated
        /// with no commands mapped.
        /// </summary>
        private void ShowConfirmation(string confirmationName, bool isModal, IDictionary<string, Action<object>> commands)
        {
            if (this.controller.CanShowConfirmation(confirmationName) == false)
            {
                return;
            }
            this.InvokeOnUi(() =>
            {
                IViewFactory viewFactory = this.viewFactoryCatalog[confirmationName];
                IView view = viewFactory.Constructor(confirmationName, null, null);
                ICommandsMapper mapper = view.ViewModel as ICommandsMapper;
                if (mapper != null)
                {
                    mapper.MapCommandsWithUserDefinedActions(null, commands, null);
                }
                this.controller.ActivateConfirmation(view, viewFactory.HostViewName, isModal);
            });
        }

        /// <summary>
        /// Runs the action inline when the caller already has dispatcher access and otherwise hands
        /// it to dispatcher.Invoke, so callers on any thread reach the controller and views through
        /// the dispatcher.
        /// </summary>
        private void InvokeOnUi(Action action)
        {
            if (this.dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                this.dispatcher.Invoke(action);
            }
        }

        private static bool ShowUnhandledExceptionPlainMessage()
        {
            MessageBoxButton buttons = MessageBoxButton.OK;
            string messageText = "Exception was unhandled by application. See log file for details. Press OK to close the application.";
            // A missing setting compares unequal to "true", so only OK is offered; a value such as
            // "TRUE" matches because case is ignored.
            if (string.Compare(System.Configuration.ConfigurationManager.AppSettings["CanCancelUnhandledException"],
                               "true",
                               StringComparison.OrdinalIgnoreCase) == 0)
            {
                //Allow the user to attempt to continue working despite the error.
                buttons = MessageBoxButton.OKCancel;
                messageText = "Exception was unhandled by application. See log file for details. Press OK to close the application, or CANCEL to attempt to ignore the error.";
            }

            MessageBoxResult result = MessageBox.Show(messageText,
                                                      "Unhandled exception",
                                                      buttons,
                                                      MessageBoxImage.Error);
            // Only Cancel counts as continuing, so when OK is the only button the result is always
            // false.
            return result == MessageBoxResult.Cancel;
        }
}
