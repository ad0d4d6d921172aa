/*
 * Receives migration lifecycle events from an OAS data migrator and relays them to the office
 * system callback, converting each progress snapshot into the office-side model on the way. All
 * four events follow the same path. The sender's source and destination keys plus the
 * OasMigratorInfo go through GetOfficeMigratorInfo, and the result goes to the matching
 * officeSystemCallback method. A single OfficeConvert, built in the constructor from the provider
 * factory and optional logger, does the conversions for every event.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Composition;
using Galmeria.Office.DataProvider;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator;

[Export("Implementation", new[] { typeof(IOasMigratorProgressCallback) }, IsSingleton = true)]
public class OasDataMigratorQueueingCallback : IOasMigratorProgressCallback
{
    private readonly IOfficeSystemCallback officeSystemCallback;
    private readonly OfficeConvert officeConvert;

    [ImportingConstructor]
    public OasDataMigratorQueueingCallback(
        IOfficeSystemCallback officeSystemCallback,
        IOasDataProviderFactory oasDataProviderFactory,
        [Instance(IsOptional = true)] ILogging<OasDataMigratorQueueingCallback> logging = null)
    {
        this.officeSystemCallback = officeSystemCallback;
        // The provider factory and logger are used only to build this converter; neither is kept
        // as a field.
        this.officeConvert = new OfficeConvert(oasDataProviderFactory, logging);
    }

    public void MigrationAborted(IOasDataMigrator sender, OasMigratorInfo migrationInfo)
    {
        // The connection keys come from the sender on each call, so one callback instance can
        // serve migrators with different endpoints.
        OfficeMigratorInfo officeMigratorInfo = GetOfficeMigratorInfo(migrationInfo, sender.Source, sender.Destination);
        officeSystemCallback.MigrationAborted(officeMigratorInfo);
    }

    public void MigrationFinished(IOasDataMigrator sender, OasMigratorInfo migrationInfo)
    {
        OfficeMigratorInfo officeMigratorInfo = GetOfficeMigratorInfo(migrationInfo, sender.Source, sender.Destination);
        officeSystemCallback.MigrationFinished(officeMigratorInfo);
    }

    public void MigrationProgress(IOasDataMigrator sender, OasMigratorInfo migrationInfo)
    {
        OfficeMigratorInfo officeMigratorInfo = GetOfficeMigratorInfo(migrationInfo, sender.Source, sender.Destination);
        officeSystemCallback.MigrationProgress(officeMigratorInfo);
    }

    public void MigrationStarted(IOasDataMigrator sender, OasMigratorInfo migrationInfo)
    {
        OfficeMigratorInfo officeMigratorInfo = GetOfficeMigratorInfo(migrationInfo, sender.Source, sender.Destination);
        officeSystemCallback.MigrationStarted(officeMigratorInfo);
    }

    // Builds a new OfficeMigratorInfo rather than altering the input. Connection keys are
    // converted first because the client ids and the migrator id are expressed against them.
    OfficeMigratorInfo GetOfficeMigratorInfo(OasMigratorInfo migrationInfo, ConnectionKey source, ConnectionKey destination)
    {
        // Stays null when the migrator has produced no report yet, and the office model then
        // carries a null report too.
        OfficeMigratorReport officeMigratorReport = null;
        OfficeConnectionKey sourceConnectionKey = officeConvert.ToOfficeConnectionKey(source);
        OfficeConnectionKey destinationConnectionKey = officeConvert.ToOfficeConnectionKey(destination);

        if (migrationInfo.OasMigratorReport != null)
        {
            officeMigratorReport = new OfficeMigratorReport
            {
                SourceClientId = officeConvert.ToClientId(sourceConnectionKey, migrationInfo.OasMigratorReport.SourceClientId),
                DestinationClientId = officeConvert.ToClientId(destinationConnectionKey, migrationInfo.OasMigratorReport.DestinationClientId)
            };
            // Error details are converted against the already converted source client id, so they
            // refer to the source client, not the destination.
            officeMigratorReport.ErrorDetails = officeConvert.ToErrorDetails(officeMigratorReport.SourceClientId,
                migrationInfo.OasMigratorReport.ErrorDetails);
        }

        // Counts and percentage are copied unchanged; the string MigratorId becomes MigratorGuid
        // alongside the converted source and destination keys.
        OfficeMigratorInfo officeMigratorInfo = new()
        {
            ClientsLeftToMigrate = migrationInfo.ClientsLeftToMigrate,
            ClientsMigrationFailed = migrationInfo.ClientsMigrationFailed,
            ClientsSuccessfullyMigrated = migrationInfo.ClientsSuccessfullyMigrated,
            ClientsTotalToMigrate = migrationInfo.ClientsTotalToMigrate,
            MigratorId = new OfficeMigratorId
            {
                MigratorGuid = migrationInfo.MigratorId,
                Destination = destinationConnectionKey,
                Source = sourceConnectionKey
            },
            PercentMigrated = migrationInfo.PercentMigrated,
            OfficeMigratorReport = officeMigratorReport
        };

        return officeMigratorInfo;
    }
}
