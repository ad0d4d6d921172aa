namespace Galmeria.Phoenix.CommonUI.Support.Preferences.Enums
{
  /// <summary>
  /// Coupler (Simulator) type that can be used for average VH threshold calculation
  /// </summary>
  public enum CouplerType
  {
    /// <summary>
    /// The prefix keeps names valid identifiers, since an identifier cannot start with a digit.
    /// </summary>
    Coupler_2cc,
    Coupler_IEC711,
  }
}
