using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade {
  /// <summary>
  /// Responsible for starting to monitor the available mediums and to make
  /// them available to display, when these becomes available.
  /// </summary>
  public sealed class StartMonitoringAvailableMediumsCommand : IPhoenixCommand {
    private readonly IMediumWatcher MediumWatcher;

    /// <summary>
    /// Event which registered event handlers are invoked if the execution of this command
    /// may have changed (i.e the caller should reinvoke CanExecute)
    /// </summary>
    public event System.EventHandler CanExecuteChanged = delegate { /* do nothing */ };

    /// <summary>
    /// Initializes a new instance of the <see cref="StartMonitoringAvailableMediumsCommand"/> class.
    /// </summary>
    /// <param name="mediumWatcher">The medium watcher to monitor.</param>
    public StartMonitoringAvailableMediumsCommand(IMediumWatcher mediumWatcher) =>
        this.MediumWatcher = mediumWatcher;

    /// <summary>
    /// True: Provided that not already monitoring
    /// </summary>
    public bool CanExecute(object parameter) =>
        !this.MediumWatcher.IsStarted();

    /// <summary>
    /// Unlike the initial command, this one can run many times; CanExecute only blocks it while the
    /// watcher is already started.
    /// </summary>
    public void Execute(object parameter) =>
        this.MediumWatcher.StartMonitoring(false, true);

    public bool IsAvailable() => true;

    /// <summary>
    /// Readonly Identifier of the command
    /// </summary>
    public string Id { get; } = "StartMonitoringAvailableMediumsCommand";
  }
}
