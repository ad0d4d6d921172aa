using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

// using Prism.Common;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Encapsulates an application command with some UI properties attached.
    /// </summary>
    public class UICommand : UIDataItem, IUICommand
    {
        /// <summary>
        /// Shared sensor name, so every command's timing is grouped under one entry and switched on
        /// or off together.
        /// </summary>
        private const string PerformanceSensorName = "UIPerformance:ExecuteUICommand";

        /// <summary>
        /// Ordered list of the wrapped commands; Execute runs them in this order and CanExecute is
        /// true if any one of them can run.
        /// </summary>
        private readonly List<ICommand> commands = new List<ICommand>();
        /// <summary>
        /// The custom availability delegate.
        /// </summary>
        private readonly Func<bool> isAvailableDelegate;
        /// <summary>
        /// The synchronization context for this object.
        /// </summary>
        /// <remarks>
        /// This synchronization context will be used to invoke command availability handlers on the correct
        /// thread.
        /// </remarks>
        private readonly IUiSynchronizationContext uiSynchronizationContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="UICommand"/> class.
        /// </summary>
        public UICommand()
            : this(null, null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="UICommand"/> class.
        /// </summary>
        public UICommand(IUiSynchronizationContext uiSynchronizationContext, Lazy<IEventAggregator> eventAggregator)
            : base(eventAggregator)
        {
            this.Available = true;
            // When no context is passed, the one provided by the service locator is used; if that
            // is also missing, all UI-thread marshalling below is skipped and work runs on the
            // calling thread.
            this.uiSynchronizationContext = uiSynchronizationContext ?? LazyServiceLocator.GetInstance<IProvideUiSynchronizationContext>().Value?.SynchronizationContext;
          
            if (this.uiSynchronizationContext != null)
            {
                // The RequerySuggested handler is attached on the UI thread; the weak manager
                // keeps the command collectable while CommandManager is static.
                this.uiSynchronizationContext.Send(() => AddRequerySuggestedHandler());
            }
            else
            {
                AddRequerySuggestedHandler();
            }

            void AddRequerySuggestedHandler()
            {
                WeakEventManager<CommandManager, EventArgs>.AddHandler(null, nameof(CommandManager.RequerySuggested), this.OnCommandManagerQueryRequested);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UICommand"/> class.
        /// </summary>
        public UICommand(ICommand command, Lazy<IEventAggregator> eventAggregator = null, IUiSynchronizationContext uiSynchronizationContext = null)
            :this(uiSynchronizationContext, eventAggregator)
        {
            if (command != null)
            {
                commands.Add(command);
                RegisterPhoenixCommand(command);
            }

            // Availability is computed at once so Available reflects the wrapped command before
            // any binding reads it.
            UpdateAvailableState();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="UICommand"/> class.
        /// </summary>
        public UICommand(ICommand command, Func<bool> isAvailable, Lazy<IEventAggregator> eventAggregator = null, IUiSynchronizationContext uiSynchronizationContext = null)
            : this(command, eventAggregator, uiSynchronizationContext)
        {
            this.isAvailableDelegate = isAvailable;
            // Recomputed because the base constructor ran before the delegate was assigned.
            UpdateAvailableState();
        }
        /// <summary>
        /// Sets the command up in one expression and returns it (174's DemoFlexWizardViewModelBase writes
        /// new UICommand(...).Init(command => { command.Id = ...; })).
        /// </summary>
        public UICommand Init(Action<UICommand> init)
        {
            init?.Invoke(this);
            return this;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UICommand"/> class.
        /// </summary>
        public UICommand(Action execute, Func<bool> canExecute = null, Lazy<IEventAggregator> eventAggregator = null, IUiSynchronizationContext uiSynchronizationContext = null)
            : this(uiSynchronizationContext, eventAggregator)
        {
            // With a null execute no command is added, so CanExecute stays false until an action
            // is registered.
            if (execute != null && canExecute != null)
            {
                RelayCommand command = new RelayCommand(execute, canExecute);
                commands.Add(command);
            }
            else if (execute != null)
            {
                RelayCommand command = new RelayCommand(execute);
                commands.Add(command);
            }

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UICommand"/> class.
        /// </summary>
        public UICommand(Action execute, Func<bool> canExecute, Func<bool> isAvailable, Lazy<IEventAggregator> eventAggregator = null, IUiSynchronizationContext uiSynchronizationContext = null )
            : this(execute, canExecute, eventAggregator, uiSynchronizationContext)
        {
            this.isAvailableDelegate = isAvailable;
            // Recomputed because the chained constructor ran before the delegate was assigned.
            UpdateAvailableState();
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            base.Cleanup();
            // Detaches from RequerySuggested so a cleaned command stops refreshing.
            WeakEventManager<CommandManager, EventArgs>.RemoveHandler(null, nameof(CommandManager.RequerySuggested), this.OnCommandManagerQueryRequested);
        }

        /// <inheritdoc />
        public override void Refresh()
        {
            base.Refresh();

            // Once cleaned, the command state is left untouched.
            if (IsCleaned)
            {
                return;
            }

            this.RefreshState();
        }

        private void RefreshState()
        {
            this.UpdateAvailableState();
            this.UpdateCanExecute();
        }

        protected void UpdateCanExecute()
        {
            if (IsCleaned)
            {
                return;
            }

            // The handler is copied first so a subscriber leaving between the null check and the
            // call cannot cause a null reference.
            EventHandler handler = this.CanExecuteChanged;
            if (handler == null)
            {
                return;
            }

            Action invokeCanExecute = () => handler.Invoke(this, EventArgs.Empty);

            if (this.uiSynchronizationContext != null)
            {
                // Invoke on the UI thread in order to prevent threading violations in view controls.
                // For example when a button is disabled when a task is started in the background thread.
                this.uiSynchronizationContext.Post(invokeCanExecute);
            }
            else
            {
                // Without a context, subscribers are called on whatever thread triggered the
                // refresh.
                invokeCanExecute();
            }
        }

        /// <summary>
        /// Gets the availability of this command.
        /// </summary>
        /// <returns><c>true</c> when the command is available otherwise <c>false</c>.</returns>
        public bool IsAvailable()
        {
            if (IsCleaned)
            {
                return false;
            }

            // Availability is recomputed on every call, so the delegate and wrapped commands are
            // queried each time.
            this.UpdateAvailableState();
            return this.Available;
        }

        /// <summary>
        /// Gets the Available property value.
        /// </summary>
        public bool Available
        {
            get => GetBackingValue<bool>();
            protected set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the command's indicator (Mark, LED, Lamp, ...) in the UI should be
        /// switched on or off.
        /// </summary>
        /// <value><c>true</c> when the command's indicator in the UI should be switched on otherwise <c>false</c>.</value>
        public bool IsChecked
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets the value indicating whether the command is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the command is preferred.
        /// </summary>
        /// <value>
        /// <c>true</c> if the command is preferred; otherwise, <c>false</c>.
        /// </value>
        public bool IsPreferred
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }
        /// <summary>
        /// Gets a value which indicates if this command is to be shown left (false) or on the right (true)
        /// </summary>
        public ButtonAlignment Alignment
        {
            get => GetBackingValue<ButtonAlignment>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// CanExecute without a parameter, as the 174/179 view models call it.
        /// </summary>
        public bool CanExecute() => CanExecute(null);

        /// <inheritdoc />
        public bool CanExecute(object parameter)
        {
            if (IsCleaned)
            {
                return false;
            }

            // A copy is taken so registering actions during evaluation cannot break the
            // enumeration. The result is true if at least one command can run; an empty list gives
            // false.
            bool isExecutable = commands.ToList().Any(c => c.CanExecute(parameter));

            // IsEnabled is only a side effect of CanExecute and changes only when CanExecute is
            // queried.
            IsEnabled = isExecutable;

            return isExecutable;
        }

        /// <summary>
        /// Event raised when the command executes.
        /// </summary>
        public event EventHandler Executing;
        /// <summary>
        /// Event raised when the command has executed.
        /// </summary>
        public event EventHandler Executed;

        /// <summary>
        /// Event raised when the command can execute or can not execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Execute without a parameter, as the 174/179 view models call it.
        /// </summary>
        public void Execute() => Execute(null);

        /// <inheritdoc />
        public virtual void Execute(object parameter)
        {
            if (IsCleaned)
            {
                return;
            }

            Action action;
            action = () =>
            {
                ISensorLogging logger = ((ISensorLogging)this.Logger<UICommand>());
                IPerformanceSensor sensor = null;
                // A sensor is created only when enabled, so timing costs nothing otherwise.
                if (logger.IsPerformanceSensorEnabled(PerformanceSensorName))
                {
                    string text = FormattableString.Invariant($"{Id} executed");
                    sensor = logger.CreatePerformanceSensor(PerformanceSensorName, text);
                }

                // Each command is checked again at run time, and only those able to run are
                // executed; a command that fails the check is skipped silently.
                foreach (var command in commands.ToList().Where(command => command.CanExecute(parameter)))
                {
                    if (command is IPhoenixCommand phoenixCommand)
                    {
                        // Unavailable Phoenix commands are skipped without raising Executing or
                        // Executed.
                        if (phoenixCommand.IsAvailable())
                        {
                            // The sender is the inner command, not this UICommand, and the event
                            // args carry the execute parameter.
                            this.Executing?.Invoke(command, new EventArgs<object>(parameter));
                            phoenixCommand.Execute(parameter);
                            this.Executed?.Invoke(command, new EventArgs<object>(parameter));
                        }
                    }
                    else
                    {
                        this.Executing?.Invoke(command, new EventArgs<object>(parameter));
                        command.Execute(parameter);
                        this.Executed?.Invoke(command, new EventArgs<object>(parameter));
                    }
                }

                if (sensor != null)
                {
                    // The sensor is disposed only when all commands finish; if one throws, the
                    // timing is not closed.
                    sensor.Dispose();
                }
            };

            if (this.uiSynchronizationContext != null)
            {
                // setting the position of the valve requires a lot of messages to be handled, preventing the simulation executing correctly if this command is fired async as you get:
                // Index was outside the bounds of the array. at System.Collections.Generic.Queue`1.DequeueEnumerable.MoveNext()
                this.uiSynchronizationContext.Send(action);
            }
            else
            {
                action();
            }
        }
        /// <summary>
        /// Registers an additional action that can be executed by calling the <see cref="Execute"/> method.
        /// </summary>
        /// <param name="action">The additional action.</param>
        /// <param name="order">The place in the order of execution.</param>
        public void RegisterAction(Action action, ExecutionOrder order = ExecutionOrder.After)
        {
            if (this.IsCleaned)
            {
                return;
            }

            if (action == null)
            {
                throw new ArgumentException("Action can not be null", nameof(action));
            }

            switch (order)
            {
                case ExecutionOrder.After:
                    {
                        this.commands.Add(new RelayCommand(action));
                        break;
                    }
                case ExecutionOrder.Before:
                    {
                        // Before inserts at index 0, so the most recently registered Before action
                        // runs first.
                        this.commands.Insert(0, new RelayCommand(action));
                        break;
                    }
                default:
                    // Reached only for enum values other than After and Before.
                    throw new NotSupportedException($"{order} is not supported yet!");
            }

            // Recomputed because a newly added Phoenix command can change availability.
            this.UpdateAvailableState();
        }

        /// <summary>
        /// Registers an additional action that can be executed by calling the <see cref="Execute"/> method.
        /// </summary>
        /// <param name="action">The additional action.</param>
        /// <param name="canExecute">The can execute function.</param>
        /// <param name="order">The place in the order of execution.</param>
        public void RegisterAction(Action action, Func<bool> canExecute, ExecutionOrder order = ExecutionOrder.After)
        {
            if (this.IsCleaned)
            {
                return;
            }

            if (action == null)
            {
                throw new ArgumentException("Action can not be null", nameof(action));
            }

            if (canExecute == null)
            {
                throw new ArgumentException("CanExecute can not be null", nameof(canExecute));
            }

            switch (order)
            {
                case ExecutionOrder.After:
                    {
                        this.commands.Add(new RelayCommand(action, canExecute));
                        break;
                    }
                case ExecutionOrder.Before:
                    {
                        this.commands.Insert(0, new RelayCommand(action, canExecute));
                        break;
                    }
                default:
                    throw new NotSupportedException($"{order} is not supported yet!");
            }

            this.UpdateAvailableState();
        }

        /// <summary>
        /// Registers an additional command that can be executed by calling the <see cref="Execute"/> method.
        /// </summary>
        /// <param name="cmd">The additional command.</param>
        /// <param name="order">The place in the order of execution.</param>
        public void RegisterAction(ICommand cmd, ExecutionOrder order = ExecutionOrder.After)
        {
            if (this.IsCleaned)
            {
                return;
            }

            if (cmd == null)
            {
                throw new ArgumentException("Command can not be null", nameof(cmd));
            }

            switch (order)
            {
                case ExecutionOrder.After:
                    {
                        this.commands.Add(cmd);
                        break;
                    }
                case ExecutionOrder.Before:
                    {
                        this.commands.Insert(0, cmd);
                        break;
                    }
                default:
                    throw new NotSupportedException($"{order} is not supported yet!");
            }

            // Subscribes to the new command's CanExecuteChanged so state refreshes when it
            // changes.
            RegisterPhoenixCommand(cmd);
            this.UpdateAvailableState();
        }

        /// <summary>
        /// Registers the external canexecute.
        /// </summary>
        /// <param name="command">The command.</param>
        public void RegisterCanExecute(ICommand command)
        {
            if (this.IsCleaned)
            {
                return;
            }

            // Uses a weak subscription so the external command does not keep this instance alive.
            WeakEventManager<ICommand, EventArgs>.AddHandler(command, nameof(CanExecuteChanged), this.OnPhoenixCommandCanExecuteChanged);
        }

        /// <summary>
        /// Unregisters the external canexecute.
        /// </summary>
        /// <param name="command">The command.</param>
        public void UnregisterCanExecute(ICommand command)
        {
            if (this.IsCleaned)
            {
                return;
            }

            WeakEventManager<ICommand, EventArgs>.RemoveHandler(command, nameof(CanExecuteChanged), this.OnPhoenixCommandCanExecuteChanged);
        }
        /// <summary>
        /// Returns a string that represents this <see cref="UICommand"/>.
        /// </summary>
        /// <returns>
        /// A string that represents this <see cref="UICommand"/>.
        /// </returns>
        public override string ToString()
        {
            return FormattableString.Invariant($"UICommand: Id = {this.Id}, Label = {this.Label}");
        }

        private void OnCommandManagerQueryRequested(object sender, EventArgs e)
        {
            this.RefreshState();
        }
        private void RegisterPhoenixCommand(ICommand command)
        {
            // Nested UICommands and plain ICommands are not subscribed; only non-UICommand Phoenix
            // commands are.
            if (command is UICommand || command is not IPhoenixCommand pc)
            {
                return;
            }

            WeakEventManager<ICommand, EventArgs>.AddHandler(pc, nameof(CanExecuteChanged), this.OnPhoenixCommandCanExecuteChanged);
        }
        private void OnPhoenixCommandCanExecuteChanged(object sender, EventArgs e)
        {
            this.RefreshState();
        }

        private void UpdateAvailableState()
        {
            // Starts available; the delegate and Phoenix commands can only narrow it down.
            bool availability = true;

            if (isAvailableDelegate != null)
            {
                availability &= this.isAvailableDelegate();
            }

            List<IPhoenixCommand> commands = this.commands.OfType<IPhoenixCommand>().ToList();

            if (commands.Count > 0)
            {
                // Any one available Phoenix command is enough; with none present, this check does
                // not apply.
                availability &= commands.Any(p => p.IsAvailable());
            }

            this.Available = availability;
        }
    }

    /// <summary>
    /// This class represents a collection of <see cref="UICommand"/> objects.
    /// </summary>
    public class UICommandCollection : UICollection<UICommand>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UICommandCollection"/> class.
        /// </summary>
        public UICommandCollection()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="UICommandCollection"/> class.
        /// </summary>
        /// <param name="commands">The commands.</param>
        public UICommandCollection(IEnumerable<UICommand> commands)
            : base(commands)
        {
        }
    }
}
