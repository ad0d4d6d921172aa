/*
 * Keeps a registry of open data migrators, each of which moves data from one office connection's
 * data provider to another's. OpenOfficeMigrator resolves both connections, has the factory pair
 * their providers into a migrator, and stores that migrator under a key built from the two
 * connection keys and the migrator's own id. Later calls look the migrator up by that key and do
 * nothing, or return null, when the key is absent. Client ids from callers are turned into
 * provider ids before a migration starts, and error reports coming back are turned into
 * office-level ids and error types. The class is exported as a singleton, so all callers share one
 * registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Office.DataProvider;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.OasDataMigrator;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    [Export("Implementation", typeof(IOfficeDataMigratorManager), IsSingleton = true)]
    internal class OfficeDataMigratorManager : IOfficeDataMigratorManager, ILoggable
    {
        private readonly IOasDataMigratorFactory oasDataMigratorFactory;
        private readonly IOasConnectionManager oasConnectionManager;
        /// <summary>
        /// Holds each open migrator under the id handed back to callers; an entry lives from
        /// OpenOfficeMigrator until CloseOfficeMigrator removes and disposes it.
        /// </summary>
        private readonly Dictionary<OfficeMigratorId, IOasDataMigrator> officeMigrators = new Dictionary<OfficeMigratorId, IOasDataMigrator>();
        private readonly OfficeConvert officeConvert;
        public ILogging Logging => logging?.Value;
        private readonly Lazy<ILogging<OfficeDataMigratorManager>> logging;

        [ImportingConstructor]
        public OfficeDataMigratorManager(IOasDataMigratorFactory oasDataMigratorFactory, IOasDataProviderFactory oasDataProviderFactory,
            IOasConnectionManager oasConnectionManager, [Instance(IsOptional = true)] Lazy<ILogging<OfficeDataMigratorManager>> logging = null)
        {
            this.oasDataMigratorFactory = oasDataMigratorFactory;
            this.oasConnectionManager = oasConnectionManager;
            this.logging = logging;

            // Built once here and shared by the methods below to translate client and session ids
            // between office-level and provider-level forms.
            officeConvert = new OfficeConvert(oasDataProviderFactory, this.Log().CreateLogging<OfficeConvert>());
        }

        public OfficeMigratorId OpenOfficeMigrator(OfficeConnectionKey source, OfficeConnectionKey destination)
        {
            IOasDataProvider sourceProvider = oasConnectionManager.GetConnection(source).DataProvider;
            IOasDataProvider destinationProvider = oasConnectionManager.GetConnection(destination).DataProvider;
            // Both connection keys must be resolvable by the connection manager, because their
            // data providers are read directly from the returned connections.
            IOasDataMigrator oasDataMigrator = oasDataMigratorFactory.CreateOasDataMigrator(sourceProvider, destinationProvider);
            OfficeMigratorId migratorId = new OfficeMigratorId
            {
                Source = source,
                Destination = destination,
                MigratorGuid = oasDataMigrator.MigratorId
            };
            // Dictionary.Add throws ArgumentException if an equal key is already registered, so in
            // that case no id is returned.
            officeMigrators.Add(migratorId, oasDataMigrator);

            return migratorId;
        }

        public void CloseOfficeMigrator(OfficeMigratorId migratorId)
        {
            // Unknown or already closed ids are ignored. The entry is removed before disposal so
            // the registry never holds a disposed migrator.
            if (officeMigrators.TryGetValue(migratorId, out var officeMigrator) == false) { return; }
            officeMigrators.Remove(migratorId);
            officeMigrator.Dispose();
        }

        public void StartMigration(OfficeMigratorId migratorId)
        {
            // An unknown id is a silent no-op, as in the other lookups here.
            if (officeMigrators.TryGetValue(migratorId, out var officeMigrator) == false) {return ;}
            officeMigrator.StartMigration();
        }

        public void StartMigration(OfficeMigratorId migratorId, OfficeClientId[] clientsToMigrate)
        {
            if (officeMigrators.TryGetValue(migratorId, out var officeMigrator) == false) { return; }
            // The source connection is resolved again from the key, because the clients to migrate
            // are looked up in the source provider.
            var sourceDataProvider = oasConnectionManager.GetConnection(migratorId.Source).DataProvider;
            var clientManager = sourceDataProvider.GetClientManager();
            // Each office client id is converted, its summary is loaded from the source client
            // manager, and that summary's ClientId is passed on; ToArray forces every load to run
            // before the migrator is called.
            officeMigrator.StartMigration(clientsToMigrate.Select(officeClientId => clientManager
                .LoadClientSummary(officeConvert.ToClientId(officeClientId)).ClientId).ToArray());
        }

        public void AbortMigration(OfficeMigratorId migratorId)
        {
            if (officeMigrators.TryGetValue(migratorId, out var officeMigrator) == false) { return; }
            officeMigrator.AbortMigration();
        }

        public OfficeMigratorReport[] GetMigrationErrors(OfficeMigratorId migratorId)
        {
            // Null signals an unknown migrator id, while an empty array means the migrator
            // reported no errors.
            if (officeMigrators.TryGetValue(migratorId, out var officeMigrator) == false) { return null; }

            List<OfficeMigratorReport> result = new List<OfficeMigratorReport>();
            var oasMigratorReports = officeMigrator.GetMigrationErrors();
            if (oasMigratorReports == null) { return result.ToArray(); }
            foreach (var oasMigratorReport in oasMigratorReports)
            {
                // Source and destination client ids are each converted against their own
                // connection key, because the two sides belong to different providers.
                var officeMigratorReport = new OfficeMigratorReport
                {
                    SourceClientId = officeConvert.ToClientId(migratorId.Source, oasMigratorReport.SourceClientId),
                    DestinationClientId = officeConvert.ToClientId(migratorId.Destination, oasMigratorReport.DestinationClientId)
                };
                // Session ids in the error details are attached to the source client.
                officeMigratorReport.ErrorDetails = ToErrorDetails(officeMigratorReport.SourceClientId, oasMigratorReport.ErrorDetails);
                result.Add(officeMigratorReport);
            }
            return result.ToArray();
        }

        private OfficeMigratorErrorDetails[] ToErrorDetails(OfficeClientId clientId, IEnumerable<OasMigratorErrorDetails> oasErrorDetails)
        {
            var result = new List<OfficeMigratorErrorDetails>();
            // Null details give an empty array rather than null.
            if (oasErrorDetails == null){ return result.ToArray();}
            result.AddRange(oasErrorDetails.Select(detail => new OfficeMigratorErrorDetails
            {
                ErrorMessage = detail.ErrorMessage,
                SessionId = officeConvert.ToSessionId(clientId, detail.SessionId),
                ErrorType = ToMigratorErrorType(detail.ErrorType)
            }));
            return result.ToArray();
        }

        /// <summary>
        /// Maps each listed provider error type to the office type of the same name; any value not
        /// listed falls back to Unknown instead of throwing.
        /// </summary>
        private static OfficeMigratorErrorType ToMigratorErrorType(OasMigratorErrorType errorType)
        {
            switch (errorType)
            {
                case OasMigratorErrorType.InvalidSession:
                    return OfficeMigratorErrorType.InvalidSession;
                case OasMigratorErrorType.MissingFittingAction:
                    return OfficeMigratorErrorType.MissingFittingAction;
                case OasMigratorErrorType.MissingSelectionAction:
                    return OfficeMigratorErrorType.MissingSelectionAction;
                case OasMigratorErrorType.SessionsFromOtherManufacturer:
                    return OfficeMigratorErrorType.SessionsFromOtherManufacturer;
                case OasMigratorErrorType.UnsupportedActionId:
                    return OfficeMigratorErrorType.UnsupportedActionId;
                case OasMigratorErrorType.UnsupportedModuleId:
                    return OfficeMigratorErrorType.UnsupportedModuleId;
                default:
                    return OfficeMigratorErrorType.Unknown;
            }

        }
    }
}
