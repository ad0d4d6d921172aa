using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Base of the view models: initialization (commands, conditions, event subscriptions), closing, localized strings
    /// and access to the application's command and condition catalogs and event aggregator.
    /// </summary>
    public abstract class PhoenixViewModelBase : PhoenixLanguageAwareBase, IViewModel, IHelpIdProvider
    {
        protected PhoenixViewModelBase(IViewModelSupport viewModelSupport) : base(viewModelSupport?.EventAggregator)
        {
            ViewModelSupport = viewModelSupport;
            Commands = new UICollection<IUICommand>();
            SubscribeToEvent<InstrumentSettingsRequerySuggestedEvent>(OnInstrumentSettingsRequerySuggested, EventThread.UIThread);
        }

        /// <summary>
        /// The fitting session the view model works on: the application's current session unless a view model
        /// works on another one (e.g. a temporary session).
        /// </summary>
        protected virtual string ActiveFittingSessionId => ViewModelSupport?.ProvideFittingSession?.Value?.SessionId;

        /// <summary>
        /// Called on the UI thread when the instrument settings of a session may have changed; view models showing
        /// them read them again.
        /// </summary>
        protected virtual void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
        }

        protected PhoenixViewModelBase()
        {
            Commands = new UICollection<IUICommand>();
        }

        public event EventHandler Closed;

        protected IViewModelSupport ViewModelSupport { get; }

        /// <summary>
        /// the UI synchronization context the view models post to by this name (as <see cref="Module"/> gives its modules;
        /// 179's DetectConnectOneWindowViewModel, InstrumentSelectionViewModel, InSituAudiometryViewModel).
        /// </summary>
        protected IUiSynchronizationContext UiSynchronizationContext => ViewModelSupport.ProvideUiSynchronizationContext.SynchronizationContext;

        public UICollection<IUICommand> Commands { get; }

        public virtual string Title
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public string ParentViewName { get; set; }

        /// <summary>
        /// The result a dialog view closes with (null while open).
        /// </summary>
        public bool? DialogResult
        {
            get => GetBackingValue<bool?>();
            set => SetBackingValue(value);
        }

        public IInlineBanner InlineBanner
        {
            get => GetBackingValue<IInlineBanner>();
            set => SetBackingValue(value);
        }

        public IInlineBanner BottomInlineBanner
        {
            get => GetBackingValue<IInlineBanner>();
            set => SetBackingValue(value);
        }

        public virtual string HelpId => null;

        /// <summary>
        /// Subtitle of the dialog that shows the view; null for none.
        /// </summary>
        public virtual string Subtitle => null;

        public string Locale { get; private set; }

        public virtual void Initialize(object state, string locale)
        {
            Locale = locale;
            Initialize(state);
        }

        public virtual void Initialize(object state)
        {
            Initialize();
        }

        /// <summary>
        /// Registers the commands and conditions, adds the view's commands and subscribes to the events.
        /// </summary>
        public virtual void Initialize()
        {
            RegisterCommands();
            RegisterConditions();
            AddCommands();
            SubscribeToEvents();
        }

        protected virtual void RegisterCommands()
        {
        }

        protected virtual void RegisterConditions()
        {
        }

        protected virtual void AddCommands()
        {
        }

        protected virtual void SubscribeToEvents()
        {
        }

        protected virtual void UnsubscribeFromEvents()
        {
        }

        protected virtual void CleanupCommands()
        {
            foreach (var command in Commands.OfType<UIDataItem>())
            {
                command.Cleanup();
            }

            Commands.Clear();
        }

        public virtual bool IsBusy()
        {
            return false;
        }

        public virtual bool ConfirmClosing()
        {
            return true;
        }

        public virtual bool ConfirmClosing(string[] statesToEnter)
        {
            return ConfirmClosing();
        }

        public bool CanClose(string[] statesToEnter = null)
        {
            return !IsBusy() && ConfirmClosing(statesToEnter ?? Array.Empty<string>());
        }

        /// <summary>
        /// Closes the view model when it is not busy and agrees to close.
        /// </summary>
        public virtual bool TryClose()
        {
            if (!CanClose())
            {
                return false;
            }

            CleanupAfterClosing();
            return true;
        }

        public virtual void CleanupAfterClosing()
        {
            UnsubscribeFromEvent<InstrumentSettingsRequerySuggestedEvent>(OnInstrumentSettingsRequerySuggested);
            UnsubscribeFromEvents();
            CleanupCommands();
            Closed?.Invoke(this, EventArgs.Empty);
        }

        protected void PublishEvent<TEvent>(TEvent eventToPublish) where TEvent : PhoenixEvent<TEvent>, new()
        {
            EventAggregator?.Publish(eventToPublish);
        }

        protected bool IsFeatureEnabled(FeatureName featureName)
        {
            return ViewModelSupport?.FeatureToggles.Value.IsEnabled(featureName) ?? false;
        }

        /// <summary>
        /// The new front end's feature (179's CommunicationDeviceFirmwareUpgradeViewModel and AutoConnectFailedViewModel ask
        /// IsFeatureEnabled(FeatureNFE); their modules choose the new views by FeatureName.GenieNewFrontEnd).
        /// </summary>
        protected static FeatureName FeatureNFE => FeatureName.GenieNewFrontEnd;

        /// <summary>
        /// Runs <paramref name="action"/> later on the UI thread (the form the view models call).
        /// </summary>
        protected void BeginInvoke(Action action, System.Windows.Threading.DispatcherPriority priority = System.Windows.Threading.DispatcherPriority.Normal)
        {
            ViewModelSupport.ProvideUiSynchronizationContext.SynchronizationContext.Post(action, priority);
        }

        /// <summary>
        /// Runs <paramref name="action"/> on the UI thread and returns when it has run (174's DemoFlexWizardViewModelBase calls it, as
        /// Module.Invoke).
        /// </summary>
        protected void Invoke(Action action, System.Windows.Threading.DispatcherPriority priority = System.Windows.Threading.DispatcherPriority.Normal)
        {
            ViewModelSupport.ProvideUiSynchronizationContext.SynchronizationContext.Send(action, priority);
        }

        protected IPhoenixCommand GetCommand(string commandId)
        {
            return ViewModelSupport.CommandCatalog.Value.GetCommand(commandId);
        }

        /// <summary>
        /// The command registered as <paramref name="commandId"/>, if there is one (the shell's view model asks so).
        /// </summary>
        protected bool TryGetCommand(string commandId, out IPhoenixCommand command)
        {
            return ViewModelSupport.CommandCatalog.Value.TryGetCommand(commandId, out command);
        }

        protected void RegisterCommand(IPhoenixCommand command)
        {
            ViewModelSupport.CommandCatalog.Value.RegisterCommand(command);
            registeredCommands.Add(command);
        }

        protected void RegisterCondition(string conditionId, Func<object, bool> condition)
        {
            ViewModelSupport.ConditionCatalog.Value.RegisterCondition(conditionId, condition);
            registeredConditionIds.Add(conditionId);
        }

        /// <summary>
        /// The commands and conditions this view model registered through RegisterCommand/RegisterCondition,
        /// taken out of the catalogs again by UnregisterAllCommands/UnregisterAllConditions (179's and 180's indicator
        /// and push-button view models call them when they close).
        /// </summary>
        private readonly System.Collections.Generic.List<IPhoenixCommand> registeredCommands = new System.Collections.Generic.List<IPhoenixCommand>();
        private readonly System.Collections.Generic.List<string> registeredConditionIds = new System.Collections.Generic.List<string>();

        protected void UnregisterAllCommands()
        {
            foreach (var command in registeredCommands)
            {
                ViewModelSupport.CommandCatalog.Value.UnregisterCommand(command);
            }

            registeredCommands.Clear();
        }

        protected void UnregisterAllConditions()
        {
            foreach (var conditionId in registeredConditionIds)
            {
                ViewModelSupport.ConditionCatalog.Value.UnregisterCondition(conditionId);
            }

            registeredConditionIds.Clear();
        }

        /// <summary>
        /// The condition registered as <paramref name="conditionId"/>.
        /// </summary>
        protected Func<object, bool> GetCondition(string conditionId)
        {
            return ViewModelSupport.ConditionCatalog.Value.GetCondition(conditionId);
        }

        protected UICondition RegisterUICondition(string conditionId, Func<bool> condition)
        {
            var uiCondition = new UICondition(EventAggregator, conditionId, condition);
            uiCondition.Register(ViewModelSupport.ConditionCatalog.Value);
            return uiCondition;
        }

        protected bool EvaluateCondition(string conditionId, object parameter = null)
        {
            return ViewModelSupport.ConditionCatalog.Value.IsTrue(conditionId, parameter);
        }

        /// <summary>
        /// Executes the command registered as <paramref name="commandId"/> when it is registered and can execute;
        /// tells whether it ran.
        /// </summary>
        protected bool TryExecuteCommand(string commandId, object parameter = null)
        {
            if (!ViewModelSupport.CommandCatalog.Value.TryGetCommand(commandId, out var command) || !command.CanExecute(parameter))
            {
                return false;
            }

            command.Execute(parameter);
            return true;
        }

        /// <summary>
        /// Executes the command registered as <paramref name="commandId"/> (179's view models call it for commands the
        /// application registers, e.g. the communicating entertainments; an unknown id throws as GetCommand does).
        /// </summary>
        protected void ExecuteCommand(string commandId, object parameter = null)
        {
            GetCommand(commandId).Execute(parameter);
        }

        /// <summary>
        /// The branded string of <paramref name="resourceKey"/>.
        /// </summary>
        protected string GetBrandedString(string resourceKey)
        {
            return resourceKey.GetBrandedString();
        }

        /// <summary>
        /// The string of <paramref name="resourceKey"/> in the view model's locale.
        /// </summary>
        protected string GetLocalizedString(string resourceKey)
        {
            return resourceKey.GetString(Locale);
        }

        /// <summary>
        /// The string of <paramref name="resourceKey"/> in <paramref name="locale"/> (a report's own language).
        /// </summary>
        protected string GetLocalizedString(string resourceKey, string locale)
        {
            return resourceKey.GetString(locale);
        }
    }
}
