/*
 * Runs a data migration between a source and a destination connection. OpenOfficeMigrator returns
 * the OfficeMigratorId that every other call takes. Start, abort and close are one-way, so errors
 * are read back through GetMigrationErrors.
 */
using System.ServiceModel;


namespace Galmeria.Phoenix.BusinessLogic.Office
{
  [ServiceContract(), ContextResolver(typeof(OfficeContextResolver))]
  public interface IOfficeDataMigratorManager
  {
    [OperationContract()]
    OfficeMigratorId OpenOfficeMigrator(OfficeConnectionKey source, OfficeConnectionKey destination);

    [OperationContract(IsOneWay = true)]
    void CloseOfficeMigrator(OfficeMigratorId migratorId);

    [OperationContract(IsOneWay = true)]
    void StartMigration(OfficeMigratorId migratorId);

    [OperationContract(IsOneWay = true)]
    void StartMigration(OfficeMigratorId migratorId, OfficeClientId[] clientsToMigrate);

    [OperationContract(IsOneWay = true)]
    void AbortMigration(OfficeMigratorId migratorId);

    [OperationContract()]
    OfficeMigratorReport[] GetMigrationErrors(OfficeMigratorId migratorId);
  }
}
