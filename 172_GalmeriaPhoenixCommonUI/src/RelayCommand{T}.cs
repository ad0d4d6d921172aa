using System;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The RelayCommand is a base ICommand implementation that use a Model's (by lambda)
    /// delefates for the Execute and CanExecute methods.
    /// This class exposes the parameter passed in the Execute and CanExecute functions
    /// to the underlying delegates.
    /// </summary>
    /// <typeparam name="T">The type of the delegate expressions.</typeparam>
    public class RelayCommand<T> : RelayCommandBase<Action<T>, Predicate<T>>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand{T}"/> class.
        /// </summary>
        /// <param name="execute">The action to be performed by the action shell</param>
        public RelayCommand(Action<T> execute)
            : base(execute)
        {
            // pass
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand{T}"/> class.
        /// </summary>
        /// <param name="execute">The action to be performed by the action shell</param>
        /// <param name="canExecute">The can execute predicate</param>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
            : base(execute, canExecute)
        {
            // pass
        }

        /// <inheritdoc/>
        public override bool CanExecute(object parameter) => CanExecuteFunc == null || (!(parameter == null && default(T) != null) && CanExecuteFunc((T)parameter));

        /// <inheritdoc/>
        public override void Execute(object parameter)
        {
            if (parameter == null && default(T) != null)
            {
                return;
            }

            ExecuteAction((T)parameter);
        }
    }
}
