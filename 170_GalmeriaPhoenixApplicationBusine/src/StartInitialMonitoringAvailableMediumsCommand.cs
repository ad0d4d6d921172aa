using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade {
  /// <summary>
  /// <para>
  /// Extension of the regular monitoring commmand to  hide the unique behavior which requires the media to be
  /// re-published even if the populated availability bit has not changed from the INITIAL_VALUE.
  /// </para>
  /// <para>
  /// Responsible for starting to monitor the available mediums and to make
  /// them available to display, when these becomes available.
  /// </para>
  /// <para>Will execute at most once!</para>
  /// </summary>
  public sealed class StartInitialMonitoringAvailableMediumsCommand : IPhoenixCommand {
    private readonly IMediumWatcher MediumWatcher;

    /// <summary>
    /// Event which registered event handlers are invoked if the execution of this command
    /// may have changed (i.e the caller should reinvoke CanExecute)
    /// </summary>
    public event System.EventHandler CanExecuteChanged = delegate { /* do nothing */ };

    /// <summary>
    /// Initializes a new instance of the <see cref="StartInitialMonitoringAvailableMediumsCommand"/> class.
    /// </summary>
    /// <param name="mediumWatcher">The medium watcher to monitor.</param>
    public StartInitialMonitoringAvailableMediumsCommand(IMediumWatcher mediumWatcher) =>
        this.MediumWatcher = mediumWatcher;

    /// <summary>
    /// Set once and never reset, so a given instance starts monitoring at most one time, even if
    /// the watcher is stopped later.
    /// </summary>
    private bool IsExecuted { get; set; }

    /// <summary>
    /// True: provided that Execute hasn't been called previously and no monitor is running yet.
    /// </summary>
    public bool CanExecute(object parameter) =>
        !IsExecuted && !this.MediumWatcher.IsStarted();

    public void Execute(object parameter) {
      // CanExecute is not rechecked here, so the flag is the only guard against a second start; a
      // watcher that is already running is still asked to start on the first call.
      if (IsExecuted) {
        return;
      }
      // Set before StartMonitoring, so a call that throws still counts as executed and will not be
      // retried.
      IsExecuted = true;

      // The flag values are the reverse of the regular start command's (false, true); they select
      // the initial re-publish behaviour described above.
      this.MediumWatcher.StartMonitoring(true, false);
    }

    public bool IsAvailable() => true;

    /// <summary>
    /// Readonly Identifier of the command
    /// </summary>
    public string Id { get; } = "StartInitialMonitoringAvailableMediumsCommand";
  }
}
