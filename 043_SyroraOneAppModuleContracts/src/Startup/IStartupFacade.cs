namespace Syrora.OneApp.Module.Contracts.Startup;

public interface IStartupFacade : IModuleFacade
{
  /// <summary>
  /// Restart sits beside the inherited Start; it returns at once (the restart runs on the next foreground).
  /// </summary>
  void Restart();
}
