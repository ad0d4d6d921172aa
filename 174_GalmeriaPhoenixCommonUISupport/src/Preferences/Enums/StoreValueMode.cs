namespace Galmeria.Phoenix.CommonUI.Support.Preferences.Enums
{
  /// <summary>
  /// Defines how values for speech recenter shall be stored
  /// </summary>
  public enum StoreValueMode
  {
    /// <summary>
    /// Do not store values automatically to client upon identification ends.
    /// New values are stored as a session value
    /// </summary>
    Manually,

    /// <summary>
    /// Store values automatically to client upon identification ends.
    /// </summary>
    Automatically,
    // 179's in-situ audiometry view model
    Manual = Manually
  }
}
