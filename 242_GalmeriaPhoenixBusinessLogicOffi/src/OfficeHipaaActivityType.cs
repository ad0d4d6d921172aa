namespace Galmeria.Phoenix.BusinessLogic.Office
{
  /// <summary>
  /// NotValid takes the implicit value zero, so a default value is invalid rather than a real
  /// activity.
  /// </summary>
  public enum OfficeHipaaActivityType
  {
    /// <summary>
    /// Not valid.
    /// </summary>
    NotValid,
    // Summary:
    //   The client data was created.
    CreateClient,
    // Summary:
    //   The client data was updated.
    UpdateClient,
    // Summary:
    //   The client data was deleted.
    DeleteClient,
    // Summary:
    //   A session was deleted.
    DeleteSession,
    // Summary:
    //   An audiogram was created.
    CreateAudiogram,
    // Summary:
    //   An audiogram was updated.
    UpdateAudiogram,
    // Summary:
    //   A hearing instrument was selected.
    SelectHearingInstrument,
    // Summary:
    //   Client data was opened in the trimmer module.
    TrimmerAction,
    // Summary:
    //   Client data was printed.
    PrintClientData,
    // Summary:
    //   Client data was exported.
    ExportClientData,
    // Summary:
    //   Database was exported.
    ExportDatabase,
    // Summary:
    //   Logging state change or database created/loaded
    Legacy,
    // The office logging manager's names.
    Unknown = 200,
    NewClient = CreateClient,
    // 174's client export logs the export of a client's data
    FittingExport = ExportClientData,
    // 174's in-situ audiometry logs the in-situ audiogram updated (an audiogram update) and viewed (own value)
    UpdatePatientInSituAudiogram = UpdateAudiogram, ViewPatientInSituAudiogram = 201,
    // 179's client import logs each imported client (own value: the log text is the name)
    ClientImported = 202,
    // 179's SaveSettingsModule logs the first save of a session's selection and of its fitting settings (own values)
    LastSelection = 203,
    LastSettings = 204,
  }
}
