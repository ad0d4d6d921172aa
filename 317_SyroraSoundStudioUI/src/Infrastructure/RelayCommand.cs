/*
 * Two ICommand implementations that call a required action, which throws ArgumentNullException
 * when null. CanExecute is true when no condition is given. CanExecuteChanged fires only from
 * RaiseCanExecuteChanged, so owners must call it whenever the condition's inputs change.
 */
using System;
using System.Windows.Input;

namespace Syrora.SoundStudio.UI
{
    /// <summary>
    /// A command that calls an action, optionally guarded by a condition.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// A missing condition makes the command always executable.
        /// </summary>
        public bool CanExecute(object parameter) => canExecute?.Invoke() ?? true;

        public void Execute(object parameter) => execute();

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// A command that calls an action with its parameter, optionally guarded by a condition.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The condition sees the same converted parameter that Execute would get.
        /// </summary>
        public bool CanExecute(object parameter) => canExecute?.Invoke(Convert(parameter)) ?? true;

        public void Execute(object parameter) => execute(Convert(parameter));

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// A parameter that is not a T, including null, becomes default(T). For example,
        /// RelayCommand&lt;int&gt; given the string "5" receives 0, and RelayCommand&lt;string&gt;
        /// given 5 receives null.
        /// </summary>
        private static T Convert(object parameter) => parameter is T ? (T)parameter : default(T);
    }
}
