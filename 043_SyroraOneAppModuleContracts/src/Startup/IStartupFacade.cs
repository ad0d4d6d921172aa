namespace Syrora.OneApp.Module.Contracts.Startup;

public interface IStartupFacade : IModuleFacade
{
  /// <summary>
  /// Restart sits beside the inherited Start; both return a Task.
  /// </summary>
  Task Restart();
}
