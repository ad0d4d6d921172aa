namespace Galmeria.Phoenix.CommonUI.Support.Help
{
  /// <summary>
  /// Provides unified WPF context help width LCID-topic header files mapping.
  /// </summary>
  public interface IHelpMappingProvider
  {
    /// <summary>
    /// Determines mapping between topic header file names and their LCIDs.
    /// </summary>
    /// <returns>Read-only dictionary with topic header file names as keys and their LCIDs as values.</returns>
    public IReadOnlyDictionary<string, int> GetHelpHeaderMapping();
  }
}
