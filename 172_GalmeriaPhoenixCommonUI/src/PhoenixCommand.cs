using System;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// An implementation of <see cref="IPhoenixCommand"/> (over an object parameter: <see cref="IPhoenixCommand{T}"/> of object) and <see cref="ICommand"/>.
    /// </summary>
    public class PhoenixCommand : IPhoenixCommand, IPhoenixCommand<object>
    {
        /// <summary>
        /// Name under which each Execute call is measured, tagged with Id; Id is null if it was
        /// never set.
        /// </summary>
        private const string ExecutePerformanceSensorName = "ExecutePhoenixCommand";
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;
        /// <summary>
        /// The default reports the command as always available. IsAvailable always passes null, so
        /// the argument carries no information. A null isAvailable passed to the three-argument
        /// constructor replaces this default.
        /// </summary>
        private readonly Func<object, bool> isAvailable = _ => true;

        /// <inheritdoc/>
        public event EventHandler CanExecuteChanged = delegate
        { };

        /// <summary>
        /// Initializes a new instance of the <see cref="PhoenixCommand" /> class.
        /// </summary>
        /// <param name="action">The execute.</param>
        /// <param name="canExecute">The can execute function taking an argument.</param>
        public PhoenixCommand(Action<object> action, Func<object, bool> canExecute)
        {
            // Neither delegate is null-checked here. A null value surfaces only when Execute or
            // CanExecute is called.
            execute = action;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PhoenixCommand" /> class.
        /// </summary>
        /// <param name="action">The execute.</param>
        /// <param name="canExecute">The can execute function taking an argument.</param>
        /// <param name="isAvailable">The function to check command availability.</param>
        public PhoenixCommand(Action<object> action, Func<object, bool> canExecute, Func<object, bool> isAvailable)
            : this(action, canExecute) => this.isAvailable = isAvailable;

        /// <inheritdoc/>
        public void Execute(object parameter)
        {
            // The sensor is disposed when execute returns or throws, so it times exactly that
            // call.
            using var performanceSensor = ((ISensorLogging)this.Logger<PhoenixCommand>()).CreatePerformanceSensor(ExecutePerformanceSensorName, Id);
            execute(parameter);
        }

        /// <inheritdoc/>
        public bool CanExecute(object parameter) => canExecute(parameter);

        /// <inheritdoc/>
        public void RaiseCanExecuteChanged() => CanExecuteChanged(this, EventArgs.Empty);

        /// <inheritdoc/>
        public bool IsAvailable() => isAvailable(null);

        /// <inheritdoc/>
        public string Id { get; set; }
    }
}
