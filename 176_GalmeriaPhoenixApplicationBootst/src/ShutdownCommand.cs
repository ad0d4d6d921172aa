/*
 * Implements the "Shutdown" command, which shuts down the view controller at most once. Execute
 * first waits up to two minutes for UnhandledExceptionHandler to finish handling an exception,
 * then calls IViewController.Shutdown. It holds a lock that CanExecute also takes, so CanExecute
 * blocks while a shutdown is running. Register resolves the catalog, view controller and logger
 * from the service locator and adds one instance to the catalog.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    public class ShutdownCommand : IPhoenixCommand
    {
        private readonly object lockObject = new object();
        private readonly IViewController viewController;
        private readonly ILogging<ShutdownCommand> logging;

        private bool canExecute = true;

        public event EventHandler CanExecuteChanged = delegate { };

        public ShutdownCommand(IViewController viewController, ILogging<ShutdownCommand> logging)
        {
            this.viewController = viewController;
            this.logging = logging;
        }

        public string Id => "Shutdown";

        public bool CanExecute(object parameter)
        {
            lock (lockObject)
            {
                return canExecute;
            }
        }

        public void Execute(object parameter)
        {
            lock (lockObject)
            {
                // Only the first Execute does any work: the finally block clears this flag whether
                // Shutdown succeeds or throws, so every later call returns at once.
                if (canExecute)
                {
                    UnhandledExceptionHandler.WaitUntilExceptionHandled(timeoutInMs: 120000);
                    if (ServiceLocator.Current.IsDisposed)
                    {
                        logging.Error("Attempting to shut down while the service container has already been disposed. This may indicate an unhandled exception caused the shutdown.");
                    }
                    try
                    {
                        viewController.Shutdown();
                    }
                    catch (Exception exception)
                    {
                        logging.Error("Error occurred while shutting down the view controller.", exception);
                        // A failure is rethrown only while the service container is still alive;
                        // once the container is disposed, the error is logged and swallowed.
                        if (!ServiceLocator.Current.IsDisposed)
                            throw;
                    }
                    finally
                    {
                        canExecute = false;
                    }
                }
            }
        }

        public bool IsAvailable()
        {
            return true;
        }

        public static void Register()
        {
            var commandCatalog = ServiceLocator.Current.GetInstance<ICommandCatalog>();
            var viewController = ServiceLocator.Current.GetInstance<IViewController>();
            var logging = ServiceLocator.Current.GetInstance<ILogging<ShutdownCommand>>();
            commandCatalog.RegisterCommand(new ShutdownCommand(viewController, logging));
        }
    }
}
