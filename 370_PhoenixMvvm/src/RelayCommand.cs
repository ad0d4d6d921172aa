using System;
using System.Windows.Input;

namespace Phoenix.Mvvm
{
    /// <summary>
    /// Command that runs an action; without a predicate it can always execute. WPF asks again
    /// whether it can execute whenever the command manager suggests a requery.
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

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute();

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                execute();
            }
        }
    }
}
