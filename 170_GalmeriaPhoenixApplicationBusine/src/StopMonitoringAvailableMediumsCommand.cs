using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade {
  /// <summary>
  /// Responsible for stop monitoring the available media.
  /// </summary>
  public sealed class StopMonitoringAvailableMediumsCommand : IPhoenixCommand {
    private readonly IMediumWatcher MediumWatcher;

    /// <summary>
    /// Event which registered event handlers are invoked if the execution of this command
    /// may have changed (i.e the caller should reinvoke CanExecute)
    /// </summary>
    public event System.EventHandler CanExecuteChanged = delegate { /* do nothing */ };

    /// <summary>
    /// Initializes a new instance of the <see cref="StopMonitoringAvailableMediumsCommand"/> class.
    /// </summary>
    /// <param name="mediumWatcher">The medium watcher to monitor.</param>
    public StopMonitoringAvailableMediumsCommand(IMediumWatcher mediumWatcher) =>
        this.MediumWatcher = mediumWatcher;

    /// <summary>
    /// Only meaningful while the watcher runs; Execute itself does not check and calls
    /// StopMonitoring regardless.
    /// </summary>
    public bool CanExecute(object parameter) =>
        this.MediumWatcher.IsStarted();

    public void Execute(object parameter) =>
        this.MediumWatcher.StopMonitoring();

    public bool IsAvailable() => true;

    /// <summary>
    /// Readonly Identifier of the command
    /// </summary>
    public string Id { get; } = "StopMonitoringAvailableMediumsCommand";
  }
}
