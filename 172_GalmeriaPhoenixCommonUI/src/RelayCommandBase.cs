using System;
using System.Windows.Input;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Base class for relay commands.
    /// </summary>
    /// <typeparam name="T">The action type.</typeparam>
    /// <typeparam name="U">The can execute function type.</typeparam>
    public abstract class RelayCommandBase<T, U> : ICommand
        where T : class
        where U : class
    {
        /// <inheritdoc/>
        public abstract bool CanExecute(object parameter);

        /// <inheritdoc/>
        public abstract void Execute(object parameter);

        /// <summary>
        /// Gets the action to be performed by the action shell during <see cref="Execute"/>.
        /// </summary>
        protected T ExecuteAction { get; }

        /// <summary>
        /// Gets the optional predicate to decide if the command can execute during <see cref="CanExecute"/>.
        /// </summary>
        protected U CanExecuteFunc { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommandBase{T, U}"/> class.
        /// </summary>
        /// <param name="execute">The action to be performed by the action shell</param>
        protected RelayCommandBase(T execute)
            : this(execute, default(U))
        {
            // pass
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommandBase{T, U}"/> class.
        /// </summary>
        /// <param name="execute">The action to be performed by the action shell</param>
        /// <param name="canExecute">The optional predicate to decide if the command can execute</param>
        protected RelayCommandBase(T execute, U canExecute)
        {
            // Only execute is required; a null canExecute means the command is always executable.
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            // Both delegates are fixed for the command's lifetime; the properties have no setters.
            ExecuteAction = execute;
            CanExecuteFunc = canExecute;
        }

        /// <inheritdoc/>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Without a predicate, CanExecute never changes, so handlers are not attached to
                // RequerySuggested at all. RequerySuggested keeps only weak references, so
                // subscribers must keep their handler alive themselves.
                if (CanExecuteFunc is not null)
                {
                    System.Windows.Input.CommandManager.RequerySuggested += value;
                }
            }

            remove
            {
                // Mirrors add; CanExecuteFunc cannot change, so removal always matches what add
                // did.
                if (CanExecuteFunc is not null)
                {
                    System.Windows.Input.CommandManager.RequerySuggested -= value;
                }
            }
        }

        /// <inheritdoc/>
        public void RaiseCanExecuteChanged() => System.Windows.Input.CommandManager.InvalidateRequerySuggested();
    }
}
