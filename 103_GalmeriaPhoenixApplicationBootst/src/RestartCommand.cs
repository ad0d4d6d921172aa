namespace Galmeria.Phoenix.Application.Bootstrapper
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;

    /// <summary>
    /// Restarts the application: the bootstrapper starts a new copy once the shell has closed, and the application
    /// shuts down through the "Shutdown" command.
    /// </summary>
    internal class RestartCommand : IPhoenixCommand
    {
        private readonly PhoenixBootstrapper bootstrapper;

        public RestartCommand(PhoenixBootstrapper bootstrapper)
        {
            this.bootstrapper = bootstrapper;
        }

        public event EventHandler CanExecuteChanged = delegate { };

        public string Id => "Restart";

        public bool CanExecute(object parameter) => ServiceLocator.Current.GetInstance<ICommandCatalog>().GetCommand("Shutdown").CanExecute(parameter);

        public void Execute(object parameter)
        {
            this.bootstrapper.RequestRestart = true;
            ServiceLocator.Current.GetInstance<ICommandCatalog>().GetCommand("Shutdown").Execute(parameter);
        }

        public bool IsAvailable() => true;
    }
}
