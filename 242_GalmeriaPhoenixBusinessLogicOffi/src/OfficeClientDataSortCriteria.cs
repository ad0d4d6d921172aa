namespace Galmeria.Phoenix.BusinessLogic.Office
{
  public enum OfficeClientDataSortCriteria
  {
    /// <summary>
    /// None is zero, so a default value requests no sorting.
    /// </summary>
    None = 0,

    ByBirthDate,

    ByFirstName,

    ByLastName,

    ByLeftInstrumentName,

    ByRightInstrumentName,

    // The names the office client manager and summary comparer use.
    Unsorted = None,
    BirthDate = ByBirthDate,
    FirstName = ByFirstName,
    LastName = ByLastName,
    Left = ByLeftInstrumentName,
    Right = ByRightInstrumentName
  }
}
