using System;
using System.Diagnostics;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The RelayCommand is a base ICommand implementation that use a Model's (by lambda)
    /// delegates for the Execute and CanExecute methods.
    /// </summary>
    public class RelayCommand : RelayCommandBase<Action, Func<bool>>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand"/> class.
        /// </summary>
        /// <param name="execute">The action to be performed by the action shell</param>
        public RelayCommand(Action execute)
            : base(execute)
        {
            // pass
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand"/> class.
        /// </summary>
        /// <param name="execute">The action to be performed by the action shell</param>
        /// <param name="canExecute">The can execute predicate</param>
        public RelayCommand(Action execute, Func<bool> canExecute)
            : base(execute, canExecute)
        {
            // pass
        }

        /// <inheritdoc/>
        [DebuggerStepThrough]
        public override bool CanExecute(object parameter)
        {
            // With no predicate the command is always executable. The parameter is ignored in both
            // cases.
            return CanExecuteFunc == null || CanExecuteFunc();
        }

        /// <inheritdoc/>
        public override void Execute(object parameter)
        {
            // The parameter is ignored; only the parameterless action runs.
            ExecuteAction();
        }
    }
}
