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
    // The couplers 179's graph files name (GraphTypeConverter, the fitting-graph print providers, PrintGraphConfigurationFactory):
    // the 2cc coupler and IEC 60318-4 (the former IEC 711 simulator) under their other names; IEC318, B_AA0159 and the real ear own values
    Coupler2Cc = Coupler_2cc,
    IEC60318_4 = Coupler_IEC711,
    IEC318 = 2,
    B_AA0159 = 3,
    RealEar = 4,
    // 179's graph selector: the Zwislocki coupler (own value)
    Zwislocki = 5,
  }
}
