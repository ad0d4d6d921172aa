namespace Galmeria.Phoenix.BusinessLogic.Office
{
  /// <summary>
  /// Special error cases used for database migration.
  /// </summary>
  public enum DbMigrationError
  {
    /// <summary>
    /// The first member is zero, so a default-initialized value reads as InsufficientDiskSpace, not
    /// Unspecified.
    /// </summary>
    InsufficientDiskSpace = 0,
    Unspecified,
    DataPersistence
  }
}
