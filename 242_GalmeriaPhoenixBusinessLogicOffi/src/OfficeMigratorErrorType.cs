using System.Linq;
namespace Galmeria.Phoenix.BusinessLogic.Office
{
  /// <summary>
  /// Explicit values let these codes stay stable when stored or sent with migration reports.
  /// </summary>
  public enum OfficeMigratorErrorType
  {
    // Summary:
    //   The module id is known, but no migration has been implemented for it.
    UnsupportedModuleId = 0,
    // Summary:
    //   The action id is known, but no migration has been implemented for it.
    UnsupportedActionId =1,
    // Summary:
    //   The session was missing a selection action.
    MissingSelectionAction = 2,
    // Summary:
    //   The session was missing a fitting action.
    MissingFittingAction = 3,
    // Summary:
    //   There session could not be migrated to the Task model because it deemed obsolete.
    InvalidSession = 4,
    // Summary:
    //   The session was from another manufacturer, and cannot be migrated.
    SessionsFromOtherManufacturer = 5,
    // Summary:
    //   An unknown error occurred while processing the session.
    UnknownError = 6,
    Unknown = UnknownError, // the office conversion's name
  }
}
