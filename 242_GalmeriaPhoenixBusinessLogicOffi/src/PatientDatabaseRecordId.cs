/*
 * Identifies a patient record in one of two ways: in a standalone database by Guid and record
 * number, or in a Noah database by alias list and record number.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
  public abstract class PatientDatabaseRecordId { }

  public sealed class StandaloneFSDatabaseRecordId : PatientDatabaseRecordId
  {
    public Guid DatabaseId { get; }

    public int RecordId { get; }

    public StandaloneFSDatabaseRecordId(Guid databaseId, int recordId)
    {
      DatabaseId = databaseId;
      RecordId = recordId;
    }
  }

  /// <summary>
  /// A client record in a Noah database, the database named by its aliases.
  /// </summary>
  public sealed class NoahDatabaseRecordId : PatientDatabaseRecordId
  {
    public System.Collections.Generic.IReadOnlyList<string> DatabaseAliases { get; }

    public int RecordId { get; }

    public NoahDatabaseRecordId(System.Collections.Generic.IReadOnlyList<string> databaseAliases, int recordId)
    {
      // The alias list is kept as passed, with no copy or null check, so later changes to it show
      // through.
      DatabaseAliases = databaseAliases;
      RecordId = recordId;
    }
  }
}
