/*
 * Copies client records from one data provider to another on a task built by an injected factory,
 * and reports progress through a callback. The constructor reduces the source and destination
 * connection module ids to their upper 16 bits and matches them against fixed module groups. This
 * decides which session module ids are copied as they are and which are reported as unsupported.
 * StartMigration runs MigratorTask, which calls MigrateClientAndSessions for each client id in
 * turn. That call copies the client, then its sessions, instrument loggings, in-situ RECD
 * measurements and activity log entries, and collects failures into one report instead of
 * stopping. Reports build up in migrationErrors, and after each client the callback gets a clone
 * of the running OasMigratorInfo; the transformer field is shared state that DetectTransformer
 * replaces for each session, so sessions are handled one after another.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Galmeria.Office.DataProvider;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator
{
    /// <summary>
    /// OasDataMigrator class
    /// </summary>
    public sealed class OasDataMigrator : IOasDataMigrator, IDisposable, ILoggable
    {
        /// <summary>
        /// Gets the logging.
        /// </summary>
        /// <value>The logging.</value>
        public ILogging Logging => logging;

        /// <summary>
        /// The logging
        /// </summary>
        private readonly ILogging logging;

        /// <summary>
        /// The migrator id
        /// </summary>
        private readonly string migratorId;

        /// <summary>
        /// The source
        /// </summary>
        private readonly IOasDataProvider source;

        /// <summary>
        /// The destination
        /// </summary>
        private readonly IOasDataProvider destination;

        /// <summary>
        /// The progress callback
        /// </summary>
        private readonly IOasMigratorProgressCallback progressCallback;

        /// <summary>
        /// The migration task factory
        /// </summary>
        private readonly IMigrationTaskFactory migrationTaskFactory;

        /// <summary>
        /// The transformer
        /// </summary>
        private IOasDataTransformer transformer;

        /// <summary>
        /// The migration errors
        /// </summary>
        private IList<OasMigratorReport> migrationErrors;

        /// <summary>
        /// The modules to migrate
        /// </summary>
        private readonly List<ModuleId> modulesToMigrate;

        /// <summary>
        /// The unsupported modules
        /// </summary>
        private readonly List<ModuleId> unsupportedModules;

        /// <summary>
        /// The migration task
        /// </summary>
        private IMigrationTask migrationTask;

        #region module sets

        /// <summary>
        /// The phoenix oasis modules
        /// </summary>
        private static readonly List<ModuleId> PhoenixOasisModules = new List<ModuleId>
                                                                          {
                                                                              ModuleId.PhoenixOasis
                                                                          };

        /// <summary>
        /// The phoenix genie modules
        /// </summary>
        private static readonly List<ModuleId> PhoenixGenieModules = new List<ModuleId>
                                                                          {
                                                                              ModuleId.PhoenixGenie
                                                                          };

        /// <summary>
        /// The phoenix express fit modules
        /// </summary>
        private static readonly List<ModuleId> PhoenixExpressFitModules = new List<ModuleId>
                                                                             {
                                                                                 ModuleId.PhoenixEXPRESSfit
                                                                             };

        /// <summary>
        /// The phoenix genie medical modules
        /// </summary>
        private static readonly List<ModuleId> PhoenixGenieMedicalModules = new List<ModuleId>
                                                                                {
                                                                                    ModuleId
                                                                                        .PhoenixGenieMedical
                                                                                };

        /// <summary>
        /// The oasis modules
        /// </summary>
        private static readonly List<ModuleId> OasisModules = new List<ModuleId>
                                                                  {
                                                                      ModuleId.SapphireOasis
                                                                  };

        /// <summary>
        /// The genie medical modules
        /// </summary>
        private static readonly List<ModuleId> GenieMedicalModules = new List<ModuleId>
                                                                         {
                                                                             ModuleId.LegacyGenieMedical
                                                                         };

        /// <summary>
        /// The phoenix lanmerix modules
        /// </summary>
        private static readonly List<ModuleId> PhoenixLanmeRixModules = new List<ModuleId>
                                                                              {
                                                                                  ModuleId.PhoenixLanmeRix
                                                                              };

        /// <summary>
        /// The genie modules
        /// </summary>
        private static readonly List<ModuleId> GenieModules = new List<ModuleId>
                                                                  {
                                                                      ModuleId.GenesisGenie
                                                                  };

        /// <summary>
        /// The express fit modules
        /// </summary>
        private static readonly List<ModuleId> ExpressFitModules = new List<ModuleId>
                                                                      {
                                                                          ModuleId.EXPRESSfit,
                                                                          ModuleId.LegacyEXPRESSfit4,
                                                                          ModuleId.LegacyEXPRESSfit6
                                                                      };

        /// <summary>
        /// The manufacturer modules
        /// </summary>
        private static readonly List<List<ModuleId>> ManufacturerModules = new List<List<ModuleId>>
                                                                              {
                                                                                  OasisModules,
                                                                                  GenieModules,
                                                                                  ExpressFitModules,
                                                                                  GenieMedicalModules,
                                                                                  PhoenixOasisModules,
                                                                                  PhoenixGenieModules,
                                                                                  PhoenixExpressFitModules,
                                                                                  PhoenixGenieMedicalModules,
                                                                                  PhoenixLanmeRixModules
                                                                              };

        /// <summary>
        /// The unsupported genie modules
        /// </summary>
        private static readonly List<ModuleId> UnsupportedGenieModules =
            new List<ModuleId>
                 {
                     ModuleId.LegacyGenieNet
                 };

        /// <summary>
        /// The unsupported manufacturer modules
        /// </summary>
        private static readonly List<List<ModuleId>>
            UnsupportedManufacturerModules = new List<List<ModuleId>>
                                                  {
                                                      UnsupportedGenieModules
                                                  };

        #endregion module sets

        /// <summary>
        /// Initializes a new instance of the <see cref="OasDataMigrator" /> class.
        /// </summary>
        /// <param name="source">The source data provider, where data will be migrated from.</param>
        /// <param name="destination">The destination data provider, where data will be migrated to.</param>
        /// <param name="progressCallback">The <see cref="IOasMigratorProgressCallback" />, used to report progress or errors.</param>
        /// <param name="migrationTaskFactory">The <see cref="IMigrationTaskFactory" />, used to create a new, non-blocking task.</param>
        /// <param name="logging">The logging.</param>
        internal OasDataMigrator(
            IOasDataProvider source,
            IOasDataProvider destination,
            [Instance("Implementation")]
            IOasMigratorProgressCallback progressCallback,
            IMigrationTaskFactory migrationTaskFactory,
            ILogging logging)
        {
            // Each instance gets a new GUID, and MigratorTask copies it into every
            // OasMigratorInfo, so each progress event carries the id of the run that raised it.
            migratorId = Guid.NewGuid().ToString();

            // The Source and Destination properties read CurrentConnectionKey from these providers
            // on every access instead of caching it here.
            this.source = source;
            this.destination = destination;
            this.progressCallback = progressCallback;
            this.migrationTaskFactory = migrationTaskFactory;
            this.logging = logging;

            // The AND with 0xffff0000 keeps the upper 16 bits of the module id and clears the
            // lower 16; the casts bring the value back to int. For example, 0x00120005 becomes
            // 0x00120000, and two ids that differ only in their lower 16 bits reduce to the same
            // value.
            int sourceManufacturer = (int)
(
#pragma warning disable 675
                   (uint)
#pragma warning restore 675
                   (source.CurrentConnectionKey.ModuleId & 0xffff0000));
            // The destination id is reduced the same way, so the group tests below compare only
            // the upper 16 bits of both providers.
            int destinationManufacturer = (int)
(
#pragma warning disable 675
                        (uint)
#pragma warning restore 675
                        (destination.CurrentConnectionKey.ModuleId & 0xffff0000));

            // Himsa2, Himsa7 and None are in the list whatever the providers are, so
            // IsUnsupportedManufacturerId accepts sessions with these module ids without looking
            // at their contents.
            modulesToMigrate = new List<ModuleId>
                                   {
                                       ModuleId.Himsa2,
                                       ModuleId.Himsa7,
                                       ModuleId.None
                                   };
            // A whole group is added when the reduced source id and the reduced destination id
            // each equal the reduced id of some member. They need not match the same member: if
            // the source matches one ExpressFitModules entry and the destination another, all
            // three ExpressFitModules ids are added. A group that matches only one side adds
            // nothing.
            foreach (List<ModuleId> manufMods in ManufacturerModules)
            {
                // Each member is reduced with the same mask as the provider ids, so a group
                // matches any module id that shares a member's upper 16 bits.
                List<int> moduleManufacturerIds = manufMods.Select(
                    moduleId => (int)(
#pragma warning disable 675
                            (uint)
#pragma warning restore 675
                            ((int)moduleId & 0xffff0000))
                    ).ToList();

                // Both conditions are needed. A group that holds only the source's upper bits does
                // not count, so sessions from a manufacturer the destination does not share fall
                // outside modulesToMigrate.
                if (moduleManufacturerIds.Contains(sourceManufacturer)
                    && moduleManufacturerIds.Contains(destinationManufacturer))
                {
                    // Several groups can match, and ids can then appear more than once; the list
                    // is only used with Contains, so duplicates change nothing.
                    modulesToMigrate.AddRange(manufMods);
                }
            }

            // This list is built with the same two-sided test. It only selects which error type
            // IsUnsupportedManufacturerId records for a session outside modulesToMigrate, and does
            // not by itself decide whether a session is skipped.
            unsupportedModules = new List<ModuleId>();

            foreach (List<ModuleId> manufMods in
                UnsupportedManufacturerModules)
            {
                List<int> moduleManufacturerIds = manufMods.Select(
                    moduleId => (int)(
#pragma warning disable 675
                            (uint)
#pragma warning restore 675
                        ((int)moduleId & 0xffff0000))
                    ).ToList();

                if (moduleManufacturerIds.Contains(sourceManufacturer)
                    && moduleManufacturerIds.Contains(destinationManufacturer))
                {
                    unsupportedModules.AddRange(manufMods);
                }
            }

            // With a null session, DetectTransformer always picks OasDataTransformer, so
            // transformer already holds an instance before any session is read; MigrateSession
            // replaces it again for each session.
            DetectTransformer(null);
        }

        /// <summary>
        /// Migrates all clients.
        /// </summary>
        public void StartMigration() => StartMigration(source.GetClientManager().GetClientIds()
            .ToArray());

        /// <summary>
        /// Migrates only the specified clients.
        /// </summary>
        /// <param name="clientsToMigrate">The clients to migrate.</param>
        public void StartMigration(IClientId[] clientsToMigrate)
        {
            // The lambda captures the array as passed, null included, and MigratorTask turns null
            // into all source client ids on the task itself. The parameterless overload reads the
            // ids on the calling thread before the task exists. migrationTask is overwritten on
            // each call, so AbortMigration and Dispose act on the most recent task.
            migrationTask = migrationTaskFactory.Create(() =>
                {
                    // All client work, progress callbacks and error collection happen inside
                    // MigratorTask on the factory's task.
                    MigratorTask(clientsToMigrate);
                }
            );
            // The task starts here; MigratorTask reads migrationTask for cancellation checks, so
            // the field must be assigned before Run, as it is.
            migrationTask.Run();
        }

        /// <summary>
        /// Used to abort a running migration.
        /// </summary>
        public void AbortMigration() => migrationTask.Abort();

        /// <summary>
        /// If called after the migration is done, it returns all errors of the migration.
        /// </summary>
        /// <returns></returns>
        public OasMigratorReport[] GetMigrationErrors() => migrationErrors.ToArray();

        /// <summary>
        /// Gets the migrator id.
        /// </summary>
        /// <value>The migrator id.</value>
        public string MigratorId => migratorId;

        /// <summary>
        /// Gets the data instance from, which data is migrated.
        /// </summary>
        /// <value>The data provider instance from, which data is migrated.</value>
        public ConnectionKey Source => source.CurrentConnectionKey;

        /// <summary>
        /// Gets the data instance to, which the data is migrated.
        /// </summary>
        /// <value>The data provider instance to, which the data is migrated.</value>
        public ConnectionKey Destination => destination.CurrentConnectionKey;

        /// <summary>
        /// The migrator task that performs the migration.
        /// </summary>
        /// <param name="clientsToMigrate">The clients to migrate.</param>
        private void MigratorTask(IClientId[] clientsToMigrate)
        {
            // The sensor covers the whole run. Because it is in a using block, it is disposed when
            // cancellation throws as well. When logging is null, the using receives null and
            // disposes nothing.
            using (logging?.CreatePerformanceSensor(
                $"BL:Office:MigrateClients:{source.CurrentConnectionKey.Provider}->{destination.CurrentConnectionKey.Provider}"))
            {
                // A null array means every client the source knows about. An empty array gives a
                // run with zero clients, which still sends MigrationStarted and MigrationFinished.
                IClientId[] clientIdList = clientsToMigrate
                                          ?? source.GetClientManager()
                                             .GetClientIds()
                                             .ToArray();

                // A new list is made on each run, so GetMigrationErrors reflects the latest run
                // only. It is filled as clients finish, so reading it during a run or after an
                // abort gives the reports gathered so far.
                this.migrationErrors = new List<OasMigratorReport>();

                // Total and left both start at the client count, and both counters start at zero;
                // PercentMigrated is not set here and keeps its default until the first client
                // finishes.
                var migratorInfo = new OasMigratorInfo
                                       {
                                           ClientsTotalToMigrate
                                               = clientIdList.Length,
                                           ClientsLeftToMigrate
                                               = clientIdList.Length,
                                           ClientsMigrationFailed
                                               = 0,
                                           ClientsSuccessfullyMigrated
                                               = 0,
                                           MigratorId = migratorId,
                                           OasMigratorReport = null
                                       };
                // The callback gets a clone while this method keeps changing migratorInfo through
                // the loop.
                progressCallback.MigrationStarted(this, migratorInfo.Clone());

                // Clients are migrated strictly one after another. Every helper below catches its
                // own exceptions and turns them into error entries, so a failing client is counted
                // and the loop moves on.
                foreach (IClientId clientId in clientIdList)
                {
                    using (logging?.CreatePerformanceSensor(
                        "BL:Office:MigrateClient"))
                    {
                        // Cancellation is only checked before each client starts, so a client
                        // already in progress is finished completely before an abort takes effect.
                        if (migrationTask.IsCancellationRequested)
                        {
                            // This debug line and the MigrationAborted call happen before the
                            // throw, so receivers hear about the abort with the counters as they
                            // stood after the last finished client.
                            this.Log().Debug(
                                "Migration has been canceled");
                            // if canceled we can return
                            progressCallback.MigrationAborted(this, migratorInfo);
                            // The throw leaves both using blocks and skips MigrationFinished.
                            // After an abort, receivers get MigrationAborted and never
                            // MigrationFinished.
                            migrationTask.ThrowIfCancellationRequested();
                        }

                        // Logged before the client's work begins, so a log ending here points at
                        // the client that was being migrated.
                        this.Log()
                            .Debug("Start migration of client " +
                                   clientId.Id);
                        // Both return paths of MigrateClientAndSessions set ErrorDetails to an
                        // array, possibly empty, so the Count test below does not meet null.
                        OasMigratorReport oasMigratorReport =
                            MigrateClientAndSessions(clientId);
                        // Any error entry marks the client as failed. This includes an
                        // InvalidSession or other-manufacturer entry for a session that was still
                        // copied.
                        if (oasMigratorReport.ErrorDetails.Count > 0)
                        {
                            ++migratorInfo.ClientsMigrationFailed;
                        }
                        else
                        {
                            ++migratorInfo.ClientsSuccessfullyMigrated;
                        }
                        // The left counter drops for failures as well as successes, so left plus
                        // succeeded plus failed always equals the total.
                        --migratorInfo.ClientsLeftToMigrate;
                        // The report of the client just finished goes with the progress event, so
                        // receivers can see per-client errors without calling GetMigrationErrors.
                        migratorInfo.OasMigratorReport = oasMigratorReport;
                        // Percent divides finished clients, successful or failed, by the total and
                        // truncates. For example, 3 succeeded and 1 failed out of 8 gives 4 / 8 *
                        // 100 = 50, and 1 out of 3 gives 33.33, which becomes 33. The total is at
                        // least 1 inside this loop, so the division never has a zero total.
                        migratorInfo.PercentMigrated = Percent(migratorInfo);
                        // Logging happens before the report is stored, and writes nothing when no
                        // logging instance was supplied.
                        LogErrors(oasMigratorReport);
                        // Every report is kept, including ones without errors, so
                        // GetMigrationErrors has one entry per finished client, not only per
                        // failed client.
                        migrationErrors.Add(oasMigratorReport);

                        // A clone is sent after each client, so a run over n clients sends n
                        // progress events between start and finish.
                        progressCallback.MigrationProgress(this,
                            migratorInfo.Clone());
                    }
                }

                // The task waits 100 ms after the last client before reporting completion.
                Thread.Sleep(100);
                // After a full run the final info has left at zero and, for at least one client,
                // PercentMigrated at 100, since n / n * 100 is exactly 100; it also carries the
                // last client's report.
                progressCallback.MigrationFinished(this, migratorInfo.Clone());
            }
        }

        /// <summary>
        /// Logs the errors.
        /// </summary>
        /// <param name="migrationReport">The migration report.</param>
        private void LogErrors(OasMigratorReport migrationReport)
        {
            // Without a logging instance, this method returns before reading the report at all.
            if (logging == null)
            {
                return;
            }

            // A report with null or empty ErrorDetails produces one line saying the client had no
            // error, and nothing else.
            if (migrationReport.ErrorDetails == null
                || migrationReport.ErrorDetails.Count == 0)
            {
                this.Log()
                    .Debug(migrationReport.SourceClientId.Id.ToString() +
                           " no error ");
                return;
            }

            // One debug line is written per error detail, so a client with several failing
            // sessions produces several lines.
            foreach (OasMigratorErrorDetails errorDetails in
                migrationReport.ErrorDetails)
            {
                // The line combines the source client id, the error type name and the message; the
                // message can be null for entries that set none, such as InvalidSession ones.
                string message = "client " +
                                 migrationReport.SourceClientId.Id.ToString()
                                 + " has error of error type " +
                                 errorDetails.ErrorType.ToString()
                                 + " message= " + errorDetails.ErrorMessage;
                // Client-level errors from MigrateClient, instrument logging, RECD and log entry
                // steps carry no SessionId, so only session errors get the id appended.
                if (errorDetails.SessionId != null)
                {
                    message += " sessionId= " +
                               errorDetails.SessionId.Id.ToString();
                }

                this.Log().Debug(message);
            }
        }

        /// <summary>
        /// Gets the percentage of the migration.
        /// </summary>
        /// <param name="migratorInfo">The <see cref="OasMigratorInfo"/>.</param>
        /// <returns>Percentage as <see cref="int"/>.</returns>
        private static int Percent(OasMigratorInfo migratorInfo)
            => (int)(
                ((float)migratorInfo.ClientsSuccessfullyMigrated
                 + migratorInfo.ClientsMigrationFailed)
                / (float)migratorInfo.ClientsTotalToMigrate * 100);

        /// <summary>
        /// Migrates the client and sessions.
        /// </summary>
        /// <param name="sourceClientId">The source client id.</param>
        /// <returns>A <see cref="OasMigratorReport"/>.</returns>
        private OasMigratorReport MigrateClientAndSessions(
            IClientId sourceClientId)
        {
            // Runs the per-client steps in a fixed order: client record, sessions, instrument
            // loggings, in-situ RECD measurements, log entries. Every step's error entries go into
            // one list in that order. Only the client copy can stop the chain, because the later
            // steps need the destination client id it produces.
            var oasMigratorReport = new OasMigratorReport
                                        {
                                            SourceClientId = sourceClientId
                                        };

            var oasMigratorErrorDetailsList
                = new List<OasMigratorErrorDetails>();

            // MigrateClient sets this through ref. It stays null when loading or saving fails, and
            // that is the signal to stop after the client step.
            IClientData destinationClientData = null;
            IList<OasMigratorErrorDetails> clientOasMigratorErrorDetailsList
                = MigrateClient(sourceClientId, ref destinationClientData);
            // Each helper returns a list that may be empty; the null test also covers a helper
            // that returns nothing.
            if (clientOasMigratorErrorDetailsList != null
                && clientOasMigratorErrorDetailsList.Count > 0)
            {
                foreach (OasMigratorErrorDetails errorDetails in
                    clientOasMigratorErrorDetailsList)
                {
                    oasMigratorErrorDetailsList.Add(errorDetails);
                }
            }
            // Without a saved destination client, nothing else can be attached. The report keeps
            // only the client errors, DestinationClientId stays unset, and CleanUpAfterClient is
            // not called on this path.
            if (destinationClientData == null)
            {
                // ErrorDetails is still set to an array here, empty or not, so callers can always
                // read its Count.
                oasMigratorReport.ErrorDetails
                    = oasMigratorErrorDetailsList.ToArray();
                return oasMigratorReport;
            }

            // Sessions go to the client id returned by the destination save, not the source id,
            // since the destination may assign its own id.
            IList<OasMigratorErrorDetails> sessionOasMigratorErrorDetailsList
                = MigrateSession(sourceClientId,
                    destinationClientData.ClientId);
            if (sessionOasMigratorErrorDetailsList != null
                && sessionOasMigratorErrorDetailsList.Count > 0)
            {
                foreach (OasMigratorErrorDetails errorDetails in
                    sessionOasMigratorErrorDetailsList)
                {
                    oasMigratorErrorDetailsList.Add(errorDetails);
                }
            }

            // Instrument loggings are attached to the same destination client as the sessions; a
            // failure here does not undo sessions already appended.
            IList<OasMigratorErrorDetails>
                instrumentLoggingOasMigratorErrorDetailsList
                    = MigrateInstrumentLoggings(sourceClientId,
                        destinationClientData.ClientId);
            if (instrumentLoggingOasMigratorErrorDetailsList != null
                && instrumentLoggingOasMigratorErrorDetailsList.Count > 0)
            {
                foreach (OasMigratorErrorDetails errorDetails in
                    instrumentLoggingOasMigratorErrorDetailsList)
                {
                    oasMigratorErrorDetailsList.Add(errorDetails);
                }
            }

            // In-situ RECD measurements follow the same pattern and also target the destination
            // client id.
            IList<OasMigratorErrorDetails>
                inSituRECDOasMigratorErrorDetailsList
                    = MigrateInSituRECDMeasurements(sourceClientId,
                        destinationClientData.ClientId);
            if (inSituRECDOasMigratorErrorDetailsList != null
                && inSituRECDOasMigratorErrorDetailsList.Count > 0)
            {
                foreach (OasMigratorErrorDetails errorDetails in
                    inSituRECDOasMigratorErrorDetailsList)
                {
                    oasMigratorErrorDetailsList.Add(errorDetails);
                }
            }

            // Log entries are looked up and stamped by the source client id only; the destination
            // client id is not used for them.
            IList<OasMigratorErrorDetails> logEntriesOasMigratorErrorDetailsList
                = MigrateLogEntries(sourceClientId);
            if (logEntriesOasMigratorErrorDetailsList != null
                && logEntriesOasMigratorErrorDetailsList.Count > 0)
            {
                foreach (OasMigratorErrorDetails errorDetails in
                    logEntriesOasMigratorErrorDetailsList)
                {
                    oasMigratorErrorDetailsList.Add(errorDetails);
                }
            }

            // The destination id is recorded only when the client itself was saved, even if later
            // steps added errors.
            oasMigratorReport.DestinationClientId =
                destinationClientData.ClientId;
            // The report holds the errors of all five steps together, in the order the steps ran.
            oasMigratorReport.ErrorDetails
                = oasMigratorErrorDetailsList.ToArray();
            // The source client manager is told to clean up after this client once all steps have
            // run, whether or not they reported errors.
            source.GetClientManager()
                .CleanUpAfterClient(sourceClientId);
            return oasMigratorReport;
        }

        /// <summary>
        /// Migrates the client.
        /// </summary>
        /// <param name="clientId">The IClientId.</param>
        /// <param name="destinationClientData">The destination client data.</param>
        /// <returns>A <see cref="List{OasMigratorErrorDetails}"/>.</returns>
        private IList<OasMigratorErrorDetails> MigrateClient(
            IClientId clientId, ref IClientData destinationClientData)
        {
            // Loads the source client, clones it, and saves the clone to the destination. The
            // object returned by SaveClientData replaces the clone in the ref parameter, so the
            // caller reads the destination's client id from it. Any exception turns into one
            // UnknownError entry.
            var oasMigratorErrorDetailsList
                = new List<OasMigratorErrorDetails>();

            try
            {
                // A load failure here leaves the ref parameter unchanged before the catch clears
                // it.
                IClientData sourceClientData =
                    source.GetClientManager().LoadClientData(clientId);

                destinationClientData = sourceClientData.Clone();

                // The destination's save result is what the caller uses, so its ClientId is the
                // destination id for all later steps.
                destinationClientData = destination.GetClientManager()
                    .SaveClientData(destinationClientData);
            }
            catch
                (Exception
                    exception)
            { // catch all exceptions and let migration continue with next item
                // If SaveClientData throws after the clone was assigned, the ref would still hold
                // the unsaved clone; clearing it makes the caller treat the client as not migrated
                // instead of attaching data to a client that was never saved.
                destinationClientData = null;
                this.Log()
                    .Debug("got exception " + exception.Message +
                           " while migrating client " + clientId.Id);
                // Client-level errors have no SessionId or SessionDate, so LogErrors prints them
                // without a session.
                oasMigratorErrorDetailsList.Add(
                    new OasMigratorErrorDetails
                        {
                            ErrorType = OasMigratorErrorType.UnknownError,
                            ErrorMessage = exception.Message
                        });
                return oasMigratorErrorDetailsList;
            }

            // On success the list is empty; the caller tests destinationClientData, not this list,
            // to decide whether to go on.
            return oasMigratorErrorDetailsList;
        }

        /// <summary>
        /// Migrates the source client sessions to the destination client.
        /// </summary>
        /// <param name="sourceClientId">The IClientId.</param>
        /// <param name="destinationClientId">The IClientId.</param>
        /// <returns>A <see cref="IList{OasMigratorErrorDetails}"/>.</returns>
        private IList<OasMigratorErrorDetails> MigrateSession(
            IClientId sourceClientId, IClientId destinationClientId)
        {
            // Copies each session of the source client to the destination client. For each session
            // it picks a transformer, applies the module checks in IsUnsupportedManufacturerId,
            // transforms the session and appends the result. Failures for single sessions become
            // error entries and the loop goes on; failing to load the client or to get the
            // destination session manager ends the method with one entry.
            IList<OasMigratorErrorDetails> oasMigratorErrorDetailsList
                = new List<OasMigratorErrorDetails>();

            IClientData sourceClientData;
            try
            {
                // The source client record is loaded again because the transformer needs it as
                // input and the invalid-session log line reads its last name.
                sourceClientData =
                    source.GetClientManager().LoadClientData(sourceClientId);
            }
            catch
                (Exception
                    exception)
            { // catch all exceptions and let migration continue with next item
                this.Log()
                    .Debug("got exception " + exception.Message +
                           " while loading data of client " +
                           sourceClientId.Id);
                // This entry carries no SessionId, since no session had been read yet.
                oasMigratorErrorDetailsList.Add(
                    new OasMigratorErrorDetails
                        {
                            ErrorType = OasMigratorErrorType.UnknownError,
                            ErrorMessage = exception.Message
                        });
                return oasMigratorErrorDetailsList;
            }

            ISessionManager sessionManagerSource
                = source.GetClientManager().GetSessionManager(sourceClientId);
            ISessionManager sessionManagerDestination = null;
            try
            {
                // The destination session manager is fetched once for the client and reused for
                // every append in the loop.
                sessionManagerDestination = destination.GetClientManager()
                    .GetSessionManager(destinationClientId);
            }
            catch
                (OasDataProviderException
                    exception)
            { // catch all exceptions and let migration continue with next item
                // Without a destination session manager no session can be appended, so the method
                // returns at once instead of trying each session.
                this.Log()
                    .Debug("Exception " + exception.Message +
                           " while obtaining SessionManager for client " +
                           destinationClientId.Id);
                oasMigratorErrorDetailsList.Add(
                    new OasMigratorErrorDetails
                        {
                            ErrorType = OasMigratorErrorType.UnknownError,
                            ErrorMessage = exception.Message
                        });
                return oasMigratorErrorDetailsList;
            }

            // GetSessionIds is called again by the loop below, so the logged count and the ids
            // iterated come from separate calls.
            this.Log().Debug(
                $"Source client /{sourceClientId.Id}/ has /{sessionManagerSource.GetSessionIds().Count}/ sessions.");

            foreach (ISessionId sessionId in
                sessionManagerSource.GetSessionIds())
            {
                try
                {
                    // A failed load goes to the outer catch, which records the error for this
                    // session without a SessionDate, since no session data exists.
                    ISessionData sessionData =
                        sessionManagerSource.LoadSessionData(sessionId);

                    // The transformer is chosen from this session's module id, so sessions of one
                    // client can go through different transformer types.
                    DetectTransformer(sessionData);

                    // A session that was changed to make it valid gets an InvalidSession entry but
                    // is still migrated; the entry has no ErrorMessage.
                    if (sessionData.HasBeenModifiedToBeValid)
                    {
                        oasMigratorErrorDetailsList.Add(
                            new OasMigratorErrorDetails
                                {
                                    ErrorType =
                                        OasMigratorErrorType.InvalidSession,
                                    SessionId = sessionId,
                                    SessionDate = sessionData.SessionSummary.CreationDate
                                });
                        this.Log()
                            .Debug("source client " + sourceClientData.LastName +
                                   " has invalid session " +
                                   sessionData.SessionSummary.SessionId.Id);
                    }

                    // A true result skips the session. A false result may still have cleared the
                    // session's data and changed its module id in place, and that changed session
                    // is what gets transformed.
                    if (IsUnsupportedManufacturerId(sessionData,
                        oasMigratorErrorDetailsList, sessionId))
                    {
                        continue;
                    }

                    try
                    {
                        // The transform gets the source client record so the transformer can use
                        // client details while building the destination session.
                        ISessionData transformedSessionData =
                            transformer.Transform(sessionData,
                                sourceClientData);

                        // A null result appends nothing, but the transformer's errors are still
                        // collected below.
                        if (transformedSessionData != null)
                        {
                            sessionManagerDestination.AppendSession(
                                transformedSessionData);
                        }

                        // The transformer's errors are read right after this session's transform,
                        // so they are tied to this session by position in the list.
                        if (transformer.GetTransformerErrors() != null)
                        {
                            foreach (OasMigratorErrorDetails errorDetails in
                                transformer.GetTransformerErrors())
                            {
                                oasMigratorErrorDetailsList.Add(errorDetails);
                                this.Log().Debug("error " +
                                                 errorDetails.ErrorMessage +
                                                 " while migrating sessions of client "
                                                 +
                                                 sourceClientId.Id.ToString());
                            }
                        }
                    }
                    catch (Exception exception)
                    { // catch all exceptions and let migration continue with next item
                        // Here sessionData has been loaded, so this entry can carry the
                        // SessionDate as well as the SessionId; the loop continues with the next
                        // session.
                        this.Log()
                            .Debug("got exception " + exception.Message +
                                   " while migrating session " + sessionId.Id +
                                   " of client " + sourceClientId.Id);
                        oasMigratorErrorDetailsList.Add(
                            new OasMigratorErrorDetails
                                {
                                    ErrorType =
                                        OasMigratorErrorType.UnknownError,
                                    SessionId = sessionId,
                                    SessionDate =
                                        sessionData.SessionSummary.CreationDate,
                                    ErrorMessage = exception.Message
                                });
                    }
                }
                catch
                    (Exception
                        exception)
                { // catch all exceptions and let migration continue with next item
                    // Reached when loading the session or picking the transformer throws, so no
                    // SessionDate is available for this entry.
                    this.Log()
                        .Debug("got exception " + exception.Message +
                               " while migrating session " + sessionId.Id +
                               " of client " + sourceClientId.Id);
                    oasMigratorErrorDetailsList.Add(
                        new OasMigratorErrorDetails
                            {
                                ErrorType = OasMigratorErrorType.UnknownError,
                                SessionId = sessionId,
                                ErrorMessage = exception.Message
                            });
                }
            }

            // The destination count is read after all appends, so comparing it with the source
            // count logged earlier shows how many sessions were skipped or failed.
            this.Log().Debug("destination client " + destinationClientId.Id +
                             " has " + sessionManagerDestination
                                 .GetSessionIds().Count + " sessions");
            return oasMigratorErrorDetailsList;
        }

        /// <summary>
        /// Determines whether [is unsupported manufacturer identifier] [the specified session data].
        /// </summary>
        /// <param name="sourceSessionData">The source session data.</param>
        /// <param name="errors">The errors.</param>
        /// <param name="sessionId">The <see cref="ISessionId"/>.</param>
        /// <returns></returns>
        private bool IsUnsupportedManufacturerId(
            ISessionData sourceSessionData,
            IList<OasMigratorErrorDetails> errors, ISessionId sessionId)
        {
            // Returns true when the session should be skipped. Sessions whose module id is in
            // modulesToMigrate pass unchanged. Other sessions with left or right data get an error
            // entry, UnsupportedModuleId or SessionsFromOtherManufacturer. Then, if they hold an
            // audiogram, their data is stripped and they pass with the audiogram's module id;
            // otherwise they are skipped.
            bool transformable = true;
            // The session summary module id is cast to ModuleId and compared in full, lower 16
            // bits included, not by the masked value used in the constructor.
            if (!modulesToMigrate.Contains((ModuleId)sourceSessionData.SessionSummary.ModuleId))
            {
                // Only sessions with non-empty left or right data get an error entry; a session
                // outside the list with no side data is handled silently below.
                if (sourceSessionData.Data.HasLeft
                        && sourceSessionData.Data.Left.Any()
                    || (sourceSessionData.Data.HasRight
                            && sourceSessionData.Data.Right.Any()))
                {
                    // unsupportedModules only chooses the error type; both branches go on to the
                    // audiogram check below.
                    if (unsupportedModules.Contains(
                        (ModuleId)sourceSessionData.SessionSummary.ModuleId))
                    {
                        string error = string.Format(
                            CultureInfo.InvariantCulture,
                            "Unsupported Module ID {0} in session {1}",
                            sourceSessionData.SessionSummary.ModuleId,
                            sourceSessionData.SessionSummary.SessionId.Id);

                        this.Log().Debug(error);
                        errors.
                            Add(new OasMigratorErrorDetails
                                    {
                                        ErrorType =
                                            OasMigratorErrorType.
                                                UnsupportedModuleId,
                                        SessionId = sessionId,
                                        SessionDate = sourceSessionData.SessionSummary.CreationDate
                                    }
                            );
                    }
                    else
                    {
                        // This entry means the session's module is neither in modulesToMigrate nor
                        // in unsupportedModules, for example one that only the source's
                        // manufacturer group matches.
                        string error = string.Format(
                            CultureInfo.InvariantCulture,
                            "Other manufacturer module ID {0} in session {1}",
                            sourceSessionData.SessionSummary.ModuleId,
                            sourceSessionData.SessionSummary.SessionId.Id);

                        this.Log().Debug(error);
                        errors.
                            Add(new OasMigratorErrorDetails
                                    {
                                        ErrorType =
                                            OasMigratorErrorType.
                                                SessionsFromOtherManufacturer,
                                        SessionId = sessionId,
                                        SessionDate = sourceSessionData.SessionSummary.CreationDate
                                    }
                            );
                    }
                }

                // A session outside the list can still be migrated when it holds a non-empty
                // audiogram; this is tested whether or not an error entry was added above.
                if (sourceSessionData.AudiogramData != null &&
                    sourceSessionData.AudiogramData.Audiogram.HasAny)
                {
                    this.Log().Debug(
                        "remove data and common data on session " +
                        sourceSessionData.SessionSummary.SessionId.Id.ToString());
                    // Common data and each side's data are cleared on the loaded session object
                    // itself, so only the audiogram is left for the transformer.
                    sourceSessionData.ClearCommonData();
                    foreach (Galmeria.Office.DataProvider.StrictSide side in Galmeria.Office.DataProvider.StrictSide.Sides)
                    {
                        sourceSessionData.ClearData(side);
                    }
                    // The module id is replaced by the audiogram's own module id, so the migrated
                    // session carries that id instead of the unsupported one.
                    sourceSessionData.SessionSummary.ModuleId = sourceSessionData.AudiogramData.ModuleId;
                }
                else
                {
                    // With no audiogram there is nothing left to migrate, so the session is
                    // skipped; an error entry exists only if it had side data.
                    transformable = false;
                }
            }

            // transformable is false only on the no-audiogram path, so true is returned for that
            // case alone.
            return !transformable;
        }

        /// <summary>
        /// Migrates the source client instrument loggings to the destination client.
        /// </summary>
        /// <param name="sourceClientId">The source client id.</param>
        /// <param name="destinationClientId">The destination client id.</param>
        /// <returns>A <see cref="List{OasMigratorErrorDetails}"/>.</returns>
        private IList<OasMigratorErrorDetails> MigrateInstrumentLoggings(
            IClientId sourceClientId, IClientId destinationClientId)
        {
            // Loads every instrument logging of the source client and saves them to the
            // destination client in one call. An empty list saves nothing and reports no error,
            // and any exception gives a single UnknownError entry for the whole set.
            IList<OasMigratorErrorDetails> oasMigratorErrorDetailsList
                = new List<OasMigratorErrorDetails>();
            try
            {
                IList<IDataProviderItem> loggings
                    = source.GetClientManager()
                        .LoadAllInstrumentLoggings(sourceClientId);
                // A count of zero returns the empty error list, so clients without loggings are
                // not counted as failed.
                if (loggings.Count <= 0)
                {
                    return oasMigratorErrorDetailsList;
                }
                // All loggings are passed in one call, so the error list cannot show which single
                // logging failed.
                destination.GetClientManager()
                    .SaveInstrumentsLogging(destinationClientId,
                        loggings);
            }
            catch
                (Exception
                    exception)
            { // catch all exceptions and let migration continue with next item
                this.Log()
                    .Debug("got exception " + exception.Message +
                           " while migrating instrument logging for client " +
                           sourceClientId.Id);
                oasMigratorErrorDetailsList.Add(
                    new OasMigratorErrorDetails
                        {
                            ErrorType = OasMigratorErrorType.UnknownError,
                            ErrorMessage = exception.Message
                        });
            }

            return oasMigratorErrorDetailsList;
        }

        /// <summary>
        /// Migrates the source client InSituRECDMeasurements to the destination client.
        /// </summary>
        /// <param name="sourceClientId">The source client id.</param>
        /// <param name="destinationClientId">The destination client id.</param>
        /// <returns>A <see cref="List{OasMigratorErrorDetails}"/>.</returns>
        private IList<OasMigratorErrorDetails> MigrateInSituRECDMeasurements(
            IClientId sourceClientId, IClientId destinationClientId)
        {
            // Same pattern as instrument loggings, applied to in-situ RECD measurements: load all,
            // skip when empty, save in one call, and turn any exception into one UnknownError
            // entry.
            IList<OasMigratorErrorDetails> oasMigratorErrorDetailsList
                = new List<OasMigratorErrorDetails>();
            try
            {
                IList<IDataProviderItem> measurements
                    = source.GetClientManager()
                        .LoadAllInSituRECDMeasurements(sourceClientId);
                // No measurements means no save call and no error.
                if (measurements.Count <= 0)
                {
                    return oasMigratorErrorDetailsList;
                }
                // The whole measurement list is saved against the destination client id in one
                // call.
                destination.GetClientManager()
                    .SaveInSituRECDMeasurement(destinationClientId,
                        measurements);
            }
            catch
                (Exception
                    exception)
            { // catch all exceptions and let migration continue with next item
                this.Log()
                    .Debug("got exception " + exception.Message +
                           " while migrating InSituRecd for client " +
                           sourceClientId.Id);
                oasMigratorErrorDetailsList.Add(
                    new OasMigratorErrorDetails
                        {
                            ErrorType = OasMigratorErrorType.UnknownError,
                            ErrorMessage = exception.Message
                        });
            }

            return oasMigratorErrorDetailsList;
        }

        /// <summary>
        /// Migrates the source client LogEntries to the destination client.
        /// This one does not need a destination ClientId because LogEntries belongs to
        /// a client regardless - doesn't need a specific destination client
        /// </summary>
        /// <param name="sourceClientId">The source client id.</param>
        /// <returns>A <see cref="List{OasMigratorErrorDetails}"/>.</returns>
        private IList<OasMigratorErrorDetails> MigrateLogEntries(
            IClientId sourceClientId)
        {
            // Copies the source client's activity log entries to the destination activity logger.
            // The destination logger is switched on for the copy and put back to its earlier state
            // in the finally block. Each entry is stamped with details from the source client
            // record before it is written.
            IList<OasMigratorErrorDetails> oasMigratorErrorDetailsList
                = new List<OasMigratorErrorDetails>();
            // loggingEnabled is only used in finally when destActivityLogger is not null, and by
            // then it holds the destination's real earlier state.
            bool loggingEnabled = false;
            IActivityLogger destActivityLogger = null;
            try
            {
                // This checks whether the source logger has any entries at all, not entries for
                // this client; when it has none, the method returns before the destination logger
                // is touched.
                if (!source.GetActivityLogger().HasLogEntries)
                {
                    return oasMigratorErrorDetailsList;
                }
                destActivityLogger = destination.GetActivityLogger();
                loggingEnabled = destActivityLogger.Enabled;
                // Enabled is forced on so WriteLogEntry has effect during the copy, whatever the
                // destination's setting was.
                destActivityLogger.Enabled = true;
                // The source client record is loaded to supply the number and creation date
                // stamped onto each entry.
                var sourceClientData =
                    source.GetClientManager().LoadClientData(sourceClientId);
                foreach (IActivityLogEntry activityLogEntry in
                    source.GetActivityLogger()
                        .LogEntries(sourceClientId))
                {
                    // Each entry gets the source client id, client number and creation date before
                    // it is written, so the destination entries refer to the source client's
                    // identity.
                    activityLogEntry.ClientId = sourceClientId;
                    activityLogEntry.ClientNumber = sourceClientData.ClientNumber;
                    activityLogEntry.CreationDate = sourceClientData.CreationDate;
                    // An exception partway through leaves the entries already written in the
                    // destination and adds one UnknownError entry for the rest.
                    destActivityLogger.WriteLogEntry(activityLogEntry);
                }
            }
            catch
                (Exception
                    exception)
            { // catch all exceptions and let migration continue with next item
                this.Log()
                    .Debug("got exception " + exception.Message +
                           " while migrating activity logging for client " +
                           sourceClientId.Id);
                oasMigratorErrorDetailsList.Add(
                    new OasMigratorErrorDetails
                        {
                            ErrorType = OasMigratorErrorType.UnknownError,
                            ErrorMessage = exception.Message
                        });
            }
            finally
            {
                // The null test covers the early return and a failure in GetActivityLogger, where
                // there is no earlier state to restore.
                if (destActivityLogger != null)
                {
                    // Restoring in finally puts the destination logger's setting back after
                    // success and after an exception alike.
                    destActivityLogger.Enabled = loggingEnabled;
                }
            }

            return oasMigratorErrorDetailsList;
        }

        /// <summary>
        /// Detects the right transformer (Phoenix->Phoenix or Phoenix->Genesis).
        /// The Genesis PhoenixPlus Genie will produce data with module ID 196609 (P_EPI_GENIE)
        /// </summary>
        /// <param name="sourceSession">The source session data.</param>
        private void DetectTransformer(ISessionData sourceSession)
        {
            // Only a session whose module id equals 196609 gets GenieNetTransformer; null, as
            // passed from the constructor, and every other id give OasDataTransformer. A new
            // instance is created on every call, so no transformer object is reused between
            // sessions.
            if (sourceSession != null && new[] { 196609 }.Contains(
                    sourceSession.SessionSummary.ModuleId))
            {
                // transformer is replaced, not added to, so the next session's call chooses again
                // from scratch.
                transformer = new GenieNetTransformer();
            }
            else
            {
                transformer = new OasDataTransformer();
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose() => migrationTask?.Dispose();
    }
}
