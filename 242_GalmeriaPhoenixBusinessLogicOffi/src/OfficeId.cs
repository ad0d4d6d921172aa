namespace Galmeria.Phoenix.BusinessLogic.Office
{
  /// <summary>
  /// Standalone takes the next implicit value after Noah4, which is 4.
  /// </summary>
  public enum OfficeId
  {
    Mock = 0, //!< Mock office provides fake functionality for testing/demo purposes.
    Nhax = 1,
    Noah3 = 2, //!< Noah3 hosted interface.
    Noah4 = 3, //!< Noah4 hosted interface.
    Standalone,
    // Names callers use
    Hiprom = 5,
    // Launchers the office system manager reports
    Noah = Noah4,
    Generic = Standalone, // a start by no office system: the standalone office (103's OfficeSetup, 174 read Standalone)
    OneOffice = 7,
    StandAlone = Standalone,
  }
}
