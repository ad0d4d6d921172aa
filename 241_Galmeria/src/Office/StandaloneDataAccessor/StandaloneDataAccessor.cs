/*
 * Adapts a file-based standalone database, reached through Standalone.DataAccessFacade, to the
 * IDataAccessor contract for users, clients, sessions, audiograms, loggings and an activity log.
 * Configure must run first to set the connection key and handle, then Init opens the database;
 * many public members call ThrowIfNotInitialized until Init succeeds, and Reset tears the
 * connection down again. Loading converts standalone records into ClientData, SessionData and
 * AudiogramData stamped with this accessor's ConnectionHandle, and saving converts them back,
 * writes through the facade and copies the assigned ids onto the objects. Data carrying another
 * connection handle is deep-copied and marked new; sessions of that kind take an import path that
 * maps foreign item and audiogram ids to local ids through per-connection dictionaries. Two caches
 * are kept: the lazily loaded list of all clients with their last session, cleared after every
 * write, and one client's session summaries for LoadSessionSummary.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using Galmeria.Office.DataProvider;
using Galmeria.Office.Standalone;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.OasDataProvider;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Office.StandaloneDataAccessor
{
    /// <summary>
    /// Every returned object carries this accessor's ConnectionHandle, and most entry points
    /// compare incoming ids against it to reject or re-import data from another connection.
    /// </summary>
    public sealed class StandaloneDataAccessor : IDataAccessor, IDisposable
    {
        #region Private member variables

        /// <summary>
        /// Translates between the single audiogram id of the office data model and the separate
        /// left and right ids the standalone database stores, in both directions.
        /// </summary>
        private readonly AudiogramIdConverter audiogramIdConverter = new AudiogramIdConverter();

        /// <summary>
        /// Created in Init and disposed and nulled in Reset; every database read and write goes
        /// through it, so members that skip ThrowIfNotInitialized reach null before Init.
        /// </summary>
        private Standalone.DataAccessFacade standaloneDao;

        /// <summary>
        /// Keyed by the source connection handle of imported sessions, then by item kind, mapping a
        /// foreign item id to the local id it got here. Example: an imported fitting item with id 9
        /// saved here as 32 yields [handle][FittingData][9] = 32, so a later import of item 9
        /// reuses 32 instead of creating a new item.
        /// </summary>
        private readonly Dictionary<ConnectionHandle, Dictionary<DataItemId, Dictionary<int, int>>> dataItemIdDictionaries = new Dictionary<ConnectionHandle, Dictionary<DataItemId, Dictionary<int, int>>>();

        /// <summary>
        /// Same mapping as above for audiogram ids, keyed by source connection handle; filled after
        /// an import save and consulted before the next one.
        /// </summary>
        private readonly Dictionary<ConnectionHandle, Dictionary<int, int>> audiogramIdDictionaries = new Dictionary<ConnectionHandle, Dictionary<int, int>>();

        /// <summary>
        /// Set only through SetActiveClientId; cleared when that client is removed and on Reset.
        /// </summary>
        private IClientId activeClientId;

        /// <summary>
        /// The active session per client; entries go when their client is removed, when the
        /// matching session is removed, and on Reset.
        /// </summary>
        private readonly Dictionary<IClientId, ISessionId> activeSessionIds = new Dictionary<IClientId, ISessionId>();

        private readonly ILogging logging;

        /// <summary>
        /// Lazily filled by the AllClients property with every client and its last session summary,
        /// keyed by client id; set back to null after any write that can change clients or sessions
        /// so the next read reloads it.
        /// </summary>
        private IDictionary<int, Tuple<IStandAloneClientSummary, IStandaloneSessionSummary>> allClients;

        /// <summary>
        /// Session summaries of a single client for LoadSessionSummary; released after
        /// SaveSessionData and on Reset.
        /// </summary>
        private ClientInfo cachedClientInfo;

        /// <summary>
        /// Created on the first read of ModuleManager and reused afterwards.
        /// </summary>
        private IOasModuleManager moduleManager;

        #endregion


        #region Initialization

        /// <summary>
        /// IsInitialized only becomes true when Init gets ModuleConnected and turns false again in
        /// Reset, so this guards every call that needs the facade.
        /// </summary>
        private void ThrowIfNotInitialized()
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Standalone DB data accessor not initialized."));
            }
        }
        #endregion

        #region Conversion

        /// <summary>
        /// Field-by-field copy of a database client; the id comes from the clientId argument, Data
        /// is always set to an empty string, and the Occupation column feeds Title, the reverse of
        /// CreateStandAloneClient.
        /// </summary>
        private ClientData CreateClientData(IStandAloneClient standAloneClient, ClientId clientId)
        {
            var clientData = new ClientData(this, this.ConnectionHandle)
            {
                Id = clientId.Id,
                CreationDate = standAloneClient.DateCreated,
                Address1 = standAloneClient.Address,
                Address2 = standAloneClient.Address2,
                Address3 = standAloneClient.Address3,
                BirthDate = standAloneClient.DateBirth,
                CellPhone = standAloneClient.CellPhone,
                City = standAloneClient.City,
                ClientNumber = standAloneClient.ClientNo,
                Comment = standAloneClient.Comment,
                Data = string.Empty,
                Email = standAloneClient.Email,
                Fax = standAloneClient.Fax,
                FirstName = standAloneClient.FirstName,
                Gender = standAloneClient.Gender,
                HomePhone = standAloneClient.Phone,
                Insurance1 = standAloneClient.Insurance1,
                Insurance1Number = standAloneClient.Insurance1No,
                Insurance2 = standAloneClient.Insurance2,
                Insurance2Number = standAloneClient.Insurance2No,
                LastName = standAloneClient.LastName,
                ModificationDate = standAloneClient.DateModified,
                Physician = standAloneClient.Physician,
                Referral = standAloneClient.Referral,
                SocialSecurity = standAloneClient.SocialSecurity,
                State = standAloneClient.State,
                Title = standAloneClient.Occupation,
                WorkPhone = standAloneClient.PhoneWork,
                ZipCode = standAloneClient.Zip
            };
            return clientData;
        }

        /// <summary>
        /// Reverse of CreateClientData: every string goes through ToEmptyIfNull so a null field is
        /// written as an empty string, while dates, gender, id and client number are copied as they
        /// are; Title is stored in Occupation.
        /// </summary>
        private static IStandAloneClient CreateStandAloneClient(ClientData clientData)
        {
            var standaloneClient = new StandAloneClient
            {
                Address = clientData.Address1.ToEmptyIfNull(),
                Address2 = clientData.Address2.ToEmptyIfNull(),
                Address3 = clientData.Address3.ToEmptyIfNull(),
                DateBirth = clientData.BirthDate,
                CellPhone = clientData.CellPhone.ToEmptyIfNull(),
                City = clientData.City.ToEmptyIfNull(),
                Id = clientData.Id,
                ClientNo = clientData.ClientNumber,
                Comment = clientData.Comment.ToEmptyIfNull(),
                DateCreated = clientData.CreationDate,
                Email = clientData.Email.ToEmptyIfNull(),
                Fax = clientData.Fax.ToEmptyIfNull(),
                FirstName = clientData.FirstName.ToEmptyIfNull(),
                Gender = clientData.Gender,
                Phone = clientData.HomePhone.ToEmptyIfNull(),
                Insurance1 = clientData.Insurance1.ToEmptyIfNull(),
                Insurance1No = clientData.Insurance1Number.ToEmptyIfNull(),
                Insurance2 = clientData.Insurance2.ToEmptyIfNull(),
                Insurance2No = clientData.Insurance2Number.ToEmptyIfNull(),
                LastName = clientData.LastName.ToEmptyIfNull(),
                DateModified = clientData.ModificationDate,
                Physician = clientData.Physician.ToEmptyIfNull(),
                Referral = clientData.Referral.ToEmptyIfNull(),
                SocialSecurity = clientData.SocialSecurity.ToEmptyIfNull(),
                State = clientData.State.ToEmptyIfNull(),
                Occupation = clientData.Title.ToEmptyIfNull(),
                PhoneWork = clientData.WorkPhone.ToEmptyIfNull(),
                Zip = clientData.ZipCode.ToEmptyIfNull()
            };
            return standaloneClient;
        }

        /// <summary>
        /// Builds in-memory session data from a loaded database session: selection, fitting and
        /// logging data give one item per side, remote control and client profile one item per
        /// session. A null or empty data string produces no item, so GetItem later returns null for
        /// that kind and side. The audiogram is attached next, and ids are assigned last from the
        /// database session.
        /// </summary>
        private ISessionData CreateSessionData(Standalone.ISession standaloneSessionData, DataProviderSessionSummary sessionSummary)
        {
            var sessionData = new SessionData(this.ConnectionHandle, sessionSummary)
            {
                Id = standaloneSessionData.Id
            };

            // SelectionData
            foreach (StrictSide side in standaloneSessionData.SelectionData.StrictSides)
            {
                // An empty string for a side means nothing is stored for it, so no item is
                // created.
                if (!string.IsNullOrEmpty(standaloneSessionData.SelectionData[side]))
                {
                    var dataProviderItem = new DataProviderItem
                    {
                        ConnectionHandle = this.ConnectionHandle,
                        DataId = DataItemId.SelectionData,
                        Data = standaloneSessionData.SelectionData[side],
                        CreationDate = standaloneSessionData.SelectionCreationDate[side],
                        Description = standaloneSessionData.SelectionDescription[side],
                        DataFormatVersion = standaloneSessionData.SelectionDataFormatVersion[side].GetValueOrDefault()
                    };

                    sessionData.SetItem(side, dataProviderItem);
                }
            }
            // FittingData
            foreach (StrictSide side in standaloneSessionData.FittingData.StrictSides)
            {
                if (!string.IsNullOrEmpty(standaloneSessionData.FittingData[side]))
                {
                    var dataProviderItem = new DataProviderItem
                    {
                        ConnectionHandle = this.ConnectionHandle,
                        DataId = DataItemId.FittingData,
                        Data = standaloneSessionData.FittingData[side],
                        CreationDate = standaloneSessionData.FittingCreationDate[side],
                        Description = standaloneSessionData.FittingDescription[side],
                        DataFormatVersion = standaloneSessionData.FittingDataFormatVersion[side].GetValueOrDefault()
                    };

                    sessionData.SetItem(side, dataProviderItem);
                }
            }

            // InstrumentLoggingData
            foreach (StrictSide side in standaloneSessionData.InstrumentLoggingData.StrictSides)
            {
                if (!string.IsNullOrEmpty(standaloneSessionData.InstrumentLoggingData[side]))
                {
                    var dataProviderItem = new DataProviderItem
                    {
                        ConnectionHandle = this.ConnectionHandle,
                        DataId = DataItemId.DataLogging,
                        Data = standaloneSessionData.InstrumentLoggingData[side],
                        CreationDate = standaloneSessionData.InstrumentLoggingCreationDate[side],
                        Description = standaloneSessionData.InstrumentLoggingDescription[side],
                        DataFormatVersion = standaloneSessionData.InstrumentLoggingDataFormatVersion[side].GetValueOrDefault()
                    };

                    sessionData.SetItem(side, dataProviderItem);
                }
            }

            // RemoteControlData
            if (!string.IsNullOrEmpty(standaloneSessionData.RemoteControlData))
            {
                var dataProviderItem = new DataProviderItem
                {
                    ConnectionHandle = this.ConnectionHandle,
                    DataId = DataItemId.RemoteControl,
                    Data = standaloneSessionData.RemoteControlData,
                    CreationDate = standaloneSessionData.RemoteControlCreationDate,
                    Description = standaloneSessionData.RemoteControlDescription,
                    DataFormatVersion = standaloneSessionData.RemoteControlDataFormatVersion.GetValueOrDefault()
                };
                sessionData.SetItem(dataProviderItem);
            }

            // ClientProfileData
            if (!string.IsNullOrEmpty(standaloneSessionData.ClientPrivateData))
            {
                var dataProviderItem = new DataProviderItem
                {
                    ConnectionHandle = this.ConnectionHandle,
                    DataId = DataItemId.ClientProfile,
                    Data = standaloneSessionData.ClientPrivateData,
                    CreationDate = standaloneSessionData.ClientPrivateCreationDate,
                    Description = standaloneSessionData.ClientPrivateDescription,
                    DataFormatVersion = standaloneSessionData.ClientPrivateDataFormatVersion.GetValueOrDefault()
                };
                sessionData.SetItem(dataProviderItem);
            }

            // Null when the session holds no audiogram data on any side.
            sessionData.AudiogramData = CreateAudiogramData(standaloneSessionData, this.ConnectionHandle);
            // The item initializers above carry no ids; this call reads each item's id per kind
            // and side from the database session and sets the connection handle on all of them.
            this.UpdateIdsAndConnectionHandle(sessionData, standaloneSessionData, this.ConnectionHandle);

            return sessionData;
        }

        /// <summary>
        /// Returns null for a null session or when no side has audiogram XML. One AudiogramData is
        /// created at the first side with XML, so the id, creation date, module id and contrast
        /// threshold are taken then; each side with XML is parsed into Audiogram[side]. Example:
        /// only the right side has XML, so the result has the right side's module id and no left
        /// audiogram.
        /// </summary>
        private IAudiogramData CreateAudiogramData(Standalone.ISession standaloneSessionData, ConnectionHandle connectionHandle)
        {
            if (standaloneSessionData == null)
            {
                return null;
            }

            AudiogramData audiogramData = null;

            if (standaloneSessionData.AudiogramData.HasAny)
            {
                foreach (StrictSide side in standaloneSessionData.AudiogramData.StrictSides)
                {
                    string xmlAudiogramData = standaloneSessionData.AudiogramData[side];
                    if (!string.IsNullOrEmpty(xmlAudiogramData))
                    {
                        if (audiogramData == null)
                        {
                            audiogramData = new AudiogramData
                                            {
                                                Id = this.audiogramIdConverter.GetOasAudiogramId(standaloneSessionData.AudiogramId),
                                                ConnectionHandle = connectionHandle,
                                                CreationDate = StandaloneToolbox.GetAudiogramDate(standaloneSessionData.AudiogramCreationDate),
                                                ModuleId = standaloneSessionData.AudiogramModuleId[side],
                                                AudibleContrastThreshold = standaloneSessionData.AudibleContrastThreshold
                                            };
                        }

                        // The parsed audiogram may be null, which the check below allows for.
                        audiogramData.Audiogram[side] = StandaloneToolbox.CreateAudiogram(xmlAudiogramData);

                        // Cannot directly save InteracousticEclipseAssr as AirConduction in Standalone as it makes
                        // the audiometric transducer validation in OFIS fail therefore we set it back here after having
                        // loaded the audiogram.
                        if (audiogramData.Audiogram[side] != null && audiogramData.ModuleId == 1441810)
                        {
                            audiogramData.Audiogram[side].ACTransducer = AudiometryData.InteracousticEclipseAssr;
                        }
                    }
                }

                if (audiogramData != null)
                {
                    // Resolve problem with audiogram id for the click behaviour to work by duplicating the information into the audiogram data item
                    dynamic additionalData = audiogramData.AdditionalData ?? new ExpandoObject();
                    // The clone is a snapshot of the audiogram as loaded, before callers can edit
                    // it; ApplySaveAudiogramStrategy compares the edited audiogram with it through
                    // Equals to decide whether to rewrite the audiogram.
                    additionalData.OriginalAudiograms = audiogramData.Clone();
                    // The raw per-side database ids are kept so that an unchanged audiogram can be
                    // saved back under its existing ids.
                    additionalData.OriginalAudiogramIds = standaloneSessionData.AudiogramId;
                    audiogramData.AdditionalData = additionalData;
                }
            }

            return audiogramData;
        }

        /// <summary>
        /// This must be applied before updating the StandaloneDao e.g. because the audiogram is not accessible
        /// in OFIS anymore. We load it from the StandaloneDao and compare it with the one in OFIS.
        /// Using the .isDirty flag is not good enough as it is not reliable and even if the audiogram accessed
        /// by OFIS may point to the same instance the user be editing it again (in particular the threshold values)
        /// and therefore we must use a day cloned audiogram for saving it into the StandaloneDB.
        /// </summary>
        private void ApplySaveAudiogramStrategy(SessionData fittîngSession, ISession daoSession)
        {
            // Both dirty flags start cleared, so the audiogram is rewritten only when the checks
            // below find a reason; a session without a concrete AudiogramData keeps them false.
            daoSession.IsAudiogramDirty.Left = false;
            daoSession.IsAudiogramDirty.Right = false;

            // An IAudiogramData that is not the concrete AudiogramData type falls through to the
            // else branch, just like a null audiogram.
            if (fittîngSession.AudiogramData is AudiogramData fittîngAudiogramData)
            {
                // If the audiogram itselfs is new or comes from another connection simply add this audiogram without any precautions
                bool isDirty = fittîngAudiogramData.IsNew || this.ConnectionHandle != fittîngAudiogramData.ConnectionHandle;

                // Not new: We try to load the audiogram from the Standalone DB and compare it to find out whether it should be saved
                if (!isDirty && this.ConnectionHandle == fittîngAudiogramData.ConnectionHandle)
                {
                    // Reading OriginalAudiograms through dynamic throws when AdditionalData is
                    // null or lacks that member; the catch treats any such failure as a change, so
                    // the audiogram is written rather than dropped.
                    try
                    {
                        // The cloned original audiogram was added to the additional data of the audiogram in order to access
                        // the audiogram for updating the standalone DB
                        AudiogramData daoAudiogramData = fittîngAudiogramData.AdditionalData.OriginalAudiograms;
                        isDirty = !fittîngAudiogramData.Equals(daoAudiogramData);

                    }
                    catch
                    {
                        // We assume the audiogram has been modified
                        isDirty = true;
                    }
                }
                // Example: an audiogram loaded from this database and left unedited equals its
                // snapshot, so isDirty is false and the else branch restores the original per-side
                // ids; an edited threshold makes Equals false and both sides are rewritten.
                if (isDirty)
                {
                    daoSession.IsAudiogramDirty.Left = true;
                    daoSession.IsAudiogramDirty.Right = true;
                    // A rewritten audiogram stores the contrast threshold of the audiogram being
                    // saved instead of carrying the old value over to new thresholds.
                    daoSession.AudibleContrastThreshold = fittîngAudiogramData.AudibleContrastThreshold;
                }
                else
                {
                    if (this.ConnectionHandle == fittîngAudiogramData.ConnectionHandle)
                    {
                        // If the stored ids cannot be read, the catch leaves the database
                        // session's audiogram ids as they already were.
                        try
                        {
                            // The original audiogram ids  were added to the additional data of the audiogram in order to
                            // find out the audiogram id.
                            Sideable<int> originalMeasuringDeviceAudiogramIds = fittîngAudiogramData.AdditionalData.OriginalAudiogramIds;
                            daoSession.AudiogramId.Left = originalMeasuringDeviceAudiogramIds.Left;
                            daoSession.AudiogramId.Right = originalMeasuringDeviceAudiogramIds.Right;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else
            {
                // Without an audiogram the session is saved with both audiogram ids set to 0 and
                // neither side marked dirty.
                daoSession.AudiogramId.Left = 0;
                daoSession.AudiogramId.Right = 0;
            }
        }

        /// <summary>
        /// Returns null when the summary's id is 0; otherwise fills creation date, module id and
        /// the given session id, with an always empty description. The summary is dereferenced
        /// without a null check, so callers must pass one. Instruments are added only for sides
        /// where a name or serial number is non-empty, and the remote control follows the same
        /// rule.
        /// </summary>
        private static DataProviderSessionSummary CreateSessionSummary(ISessionId sessionId, IStandaloneSessionSummary standaloneSession)
        {
            if (standaloneSession.Id == 0)
            {
                return null;
            }

            var sessionSummary = new DataProviderSessionSummary
            {
                CreationDate = standaloneSession.CreationDate,
                Description = string.Empty,
                SessionId = sessionId,
                ModuleId = standaloneSession.ModuleId
            };

            foreach (StrictSide side in StrictSide.Sides)
            {
                // Example: a side with name "" but a serial number still gets an instrument entry
                // with an empty name.
                if (!string.IsNullOrEmpty(standaloneSession.InstrumentName[side]) ||
                    !string.IsNullOrEmpty(standaloneSession.InstrumentSerialNumber[side]))
                {
                    var instrument = new InstrumentSummary
                    {
                        Name = standaloneSession.InstrumentName[side],
                        SerialNumber = standaloneSession.InstrumentSerialNumber[side]
                    };
                    sessionSummary.SelectedInstruments[side] = instrument;
                }
            }

            // When both remote control fields are empty, RemoteControlSummary is left unset.
            if (!string.IsNullOrEmpty(standaloneSession.RemoteControlName) ||
                !string.IsNullOrEmpty(standaloneSession.RemoteControlSerialNumber))
            {
                var remote = new ExternalDeviceSummary
                {
                    Name = standaloneSession.RemoteControlName,
                    SerialNumber = standaloneSession.RemoteControlSerialNumber
                };
                sessionSummary.RemoteControlSummary = remote;
            }


            return sessionSummary;
        }

        /// <summary>
        /// Updates the ids of the session data and all containing items including the connection handle.
        /// </summary>
        /// <param name="sessionData">These data to be updated.</param>
        /// <param name="standaloneSessionData">The standalone session data</param>
        /// <param name="connectionHandle">The connection handle</param>
        private void UpdateIdsAndConnectionHandle(SessionData sessionData, ISession standaloneSessionData, ConnectionHandle connectionHandle)
        {
            // After a save the database session holds the ids the database assigned, so this step
            // is what gives new session data its ids.
            sessionData.Id = standaloneSessionData.Id;
            sessionData.ConnectionHandle = connectionHandle;

            if (sessionData.AudiogramData != null)
            {
                // Cannot use DataToolbox.SetConnectionHandle(sessionData, connectionHandle) as AudiogramData does not implement IDataProviderItem
                DataToolbox.SetId(sessionData.AudiogramData, this.audiogramIdConverter.GetOasAudiogramId(standaloneSessionData.AudiogramId));
                // The audiogram's id is set from the combined per-side ids just before, then its
                // handle is updated.
                DataToolbox.SetConnectionHandle(sessionData.AudiogramData, connectionHandle);
            }

            // For each common item kind that is present, the id is looked up by kind in the
            // database session; absent items are skipped, so any subset of items works.
            foreach (DataItemId dataId in StandaloneToolbox.CommonDataIds)
            {
                IDataProviderItem item = sessionData.GetItem(dataId);
                if (item != null)
                {
                    DataToolbox.SetId(item, StandaloneToolbox.RetrieveId(item.DataId, standaloneSessionData));
                    DataToolbox.SetConnectionHandle(item, connectionHandle);
                }
            }

            // Same lookup for per-side kinds, with the side passed to RetrieveId so left and right
            // items get their own ids.
            foreach (DataItemId dataId in StandaloneToolbox.SideableDataIds)
            {
                foreach (StrictSide side in StrictSide.Sides)
                {
                    IDataProviderItem item = sessionData.GetItem(side, dataId);
                    if (item != null)
                    {
                        DataToolbox.SetId(item, StandaloneToolbox.RetrieveId(side, item.DataId, standaloneSessionData));
                        DataToolbox.SetConnectionHandle(item, connectionHandle);
                    }
                }
            }
        }

        #endregion

        #region Import session data

        /// <summary>
        /// Handles session data from another connection, in this order: deep copy stamped with this
        /// handle and marked new, base session dropped, foreign ids mapped through the dependency
        /// dictionaries, a new database session prepared with the source module id and filled,
        /// saved, ids read back, dictionaries updated. ResolveDependencies also creates the
        /// per-connection dictionaries that UpdateDependencyDictionaries requires, so the two calls
        /// must stay in this order. The source object is not modified; the copy is returned.
        /// </summary>
        private ISessionData ImportSessionData(ClientId fullClientId, SessionData sourceSessionData)
        {
            // Create a copy and work with it, i.e. clear all ids and mark all items as new
            SessionData importSessionData = sourceSessionData.DeepCopy();
            // Stamping the copy with this handle makes later saves of the returned object take the
            // normal path instead of importing again.
            importSessionData.ConnectionHandle = this.ConnectionHandle;
            importSessionData.MarkAsNew();

            // This problem has been introduced by the "IntroduceFittingBaseSession" work package.
            // The base session is currently not handled correctly throughout OFIS i.e. a unique identifier of a base session from another DB
            // is not currently stored. Until we have resolved this either we import the baes session and resolve the dependencies (item ids)
            // or we do not reference the base session (and therefore its items) and only store the foreign ids.
            // Currently, we are storing only the foreign ids.
            importSessionData.BaseSessionData = null;

            // Resolve the possibly contained dependencies in the session data
            this.ResolveDependencies(importSessionData, sourceSessionData);

            // Create the session with all items in the Standalone DB
            ISession importStandaloneSessionData = this.standaloneDao.PrepareNewSession(fullClientId.Id, sourceSessionData.SessionSummary.ModuleId);
            // Copies summary, instruments, audiogram and all items into the prepared database
            // session before it is written.
            this.PrepareStandaloneSessionForImport(importSessionData, importStandaloneSessionData);
            // SaveSession takes no session argument and the ids are read afterwards from
            // standaloneDao.ActiveSession, so prepare, fill, save and read back must stay in this
            // order.
            this.standaloneDao.SaveSession();

            // Update the ids of the session data item after the import within the Standalone DB
            this.UpdateIdsAndConnectionHandle(importSessionData, this.standaloneDao.ActiveSession, this.ConnectionHandle);

            // Update the two id dictionaries for the data items and for the audiogram
            // for further access when saving other session data of the same client.
            // Currently, this is not used as only one session is imported.
            this.UpdateDependencyDictionaries(importSessionData, sourceSessionData);
            // The returned copy carries local ids and this connection handle, unlike the source
            // passed in.
            return importSessionData;
        }

        /// <summary>
        /// Writes the import copy into a freshly prepared database session. Each side without a
        /// selected instrument gets empty name and serial number strings, and selection data is
        /// marked dirty on both sides so it is written. Audiogram columns are cleared first and
        /// then filled per side, and items are passed per kind, and per kind and side, to
        /// StandaloneToolbox.UpdateStandaloneSession.
        /// </summary>
        private void PrepareStandaloneSessionForImport(SessionData sessionData, ISession standaloneSessionData)
        {
            standaloneSessionData.CreationDate = sessionData.SessionSummary.CreationDate;
            standaloneSessionData.ModuleId = sessionData.SessionSummary.ModuleId;

            foreach (StrictSide side in StrictSide.Sides)
            {
                if (sessionData.SessionSummary.SelectedInstruments.HasSide(side))
                {
                    standaloneSessionData.InstrumentName[side] = sessionData.SessionSummary.SelectedInstruments[side].Name;
                    standaloneSessionData.InstrumentSerialNumber[side] = sessionData.SessionSummary.SelectedInstruments[side].SerialNumber;
                }
                else
                {
                    standaloneSessionData.InstrumentName[side] = string.Empty;
                    standaloneSessionData.InstrumentSerialNumber[side] = string.Empty;
                }

                standaloneSessionData.IsSelectionDirty[side] = true;
            }

            // With no remote control summary the remote control name and serial number are left as
            // the prepared session had them.
            if (sessionData.SessionSummary.RemoteControlSummary != null)
            {
                standaloneSessionData.RemoteControlName = !string.IsNullOrEmpty(sessionData.SessionSummary.RemoteControlSummary.Name) ? sessionData.SessionSummary.RemoteControlSummary.Name : string.Empty;
                standaloneSessionData.RemoteControlSerialNumber = !string.IsNullOrEmpty(sessionData.SessionSummary.RemoteControlSummary.SerialNumber) ? sessionData.SessionSummary.RemoteControlSummary.SerialNumber : string.Empty;
            }

            // Sides with an audiogram take its XML, date, module id and per-side id and are marked
            // dirty only when the audiogram is new, which after ResolveDependencies means its
            // source id had no mapping yet. Sides without one get empty XML, the current time,
            // module id 0 and the dirty flag set.
            standaloneSessionData.AudiogramCreationDate.Clear();
            standaloneSessionData.AudiogramData.Clear();
            foreach (StrictSide side in StrictSide.Sides)
            {
                if (sessionData.AudiogramData != null && sessionData.AudiogramData.Audiogram.HasSide(side))
                {
                    // The cast assumes the concrete AudiogramData type; any other IAudiogramData
                    // implementation throws InvalidCastException here.
                    var audiogramData = (AudiogramData)sessionData.AudiogramData;
                    standaloneSessionData.AudiogramCreationDate[side] = sessionData.AudiogramData.CreationDate;
                    standaloneSessionData.AudiogramData[side] = StandaloneToolbox.ToXmlString(side, sessionData.AudiogramData.Audiogram[side]);
                    standaloneSessionData.IsAudiogramDirty[side] = audiogramData.IsNew;
                    // The converter splits the combined office id into the database id for this
                    // side.
                    standaloneSessionData.AudiogramId[side] = this.audiogramIdConverter.GetStandaloneDaoAudiogramId(audiogramData.Id, side);
                    standaloneSessionData.AudiogramModuleId[side] = sessionData.AudiogramData.ModuleId;
                }
                else
                {
                    standaloneSessionData.AudiogramCreationDate[side] = DateTime.Now;
                    standaloneSessionData.AudiogramData[side] = string.Empty;
                    standaloneSessionData.IsAudiogramDirty[side] = true;
                    standaloneSessionData.AudiogramModuleId[side] = 0;
                }
            }
            // With no audiogram the threshold becomes null through the null-conditional access.
            standaloneSessionData.AudibleContrastThreshold = sessionData.AudiogramData?.AudibleContrastThreshold;
            // Process all common data
            foreach (DataItemId dataId in StandaloneToolbox.CommonDataIds)
            {
                // GetItem returns null for a missing kind and casting null yields null, so
                // UpdateStandaloneSession receives null for items the session lacks; a non-null
                // item of another implementation throws InvalidCastException.
                var item = (DataProviderItem)sessionData.GetItem(dataId);
                StandaloneToolbox.UpdateStandaloneSession(dataId, item, standaloneSessionData);
            }

            // Process all sideable data
            foreach (DataItemId dataId in StandaloneToolbox.SideableDataIds)
            {
                foreach (StrictSide side in StrictSide.Sides)
                {
                    var item = (DataProviderItem)sessionData.GetItem(side, dataId);
                    StandaloneToolbox.UpdateStandaloneSession(side, dataId, item, standaloneSessionData);
                }
            }
        }

        #endregion


        #region Dependency resolution

        /// <summary>
        /// Records source-to-local id pairs after an import save. Both dictionaries for the source
        /// handle must already exist, as created by ResolveDependencies, otherwise
        /// OasDataProviderException is thrown. Common items, each side's items and the audiogram
        /// are paired separately.
        /// </summary>
        private void UpdateDependencyDictionaries(SessionData destinationSessionData, SessionData sourceSessionData)
        {
            if (this.dataItemIdDictionaries.ContainsKey(sourceSessionData.ConnectionHandle))
            {
                this.UpdateDependencyDictionaries(destinationSessionData.CommonData, sourceSessionData.CommonData, sourceSessionData.ConnectionHandle);

                // Sides are taken from the destination, and the source is indexed by the same
                // side.
                foreach (StrictSide side in destinationSessionData.Data.StrictSides)
                {
                    this.UpdateDependencyDictionaries(destinationSessionData.Data[side], sourceSessionData.Data[side], sourceSessionData.ConnectionHandle);
                }
            }
            else
            {
                throw new OasDataProviderException("Data item id dictionary for connection handle not available.");
            }

            if (this.audiogramIdDictionaries.ContainsKey(sourceSessionData.ConnectionHandle))
            {
                this.UpdateDependencyDictionaries(destinationSessionData.AudiogramData, sourceSessionData.AudiogramData, sourceSessionData.ConnectionHandle);
            }
            else
            {
                throw new OasDataProviderException("Audiogram id dictionary for connection handle not available.");
            }
        }

        /// <summary>
        /// Pairs items by position: the i-th destination item belongs to the i-th source item,
        /// which relies on both sequences listing matching items in the same order. Example: source
        /// [Selection 5, Fitting 9] and saved copy [Selection 31, Fitting 32] give 5→31 under
        /// SelectionData and 9→32 under FittingData. Collections of different sizes throw
        /// ArgumentException.
        /// </summary>
        private void UpdateDependencyDictionaries(IEnumerable<IDataProviderItem> destinationDataItems, IEnumerable<IDataProviderItem> sourceDataItems,
                                                  ConnectionHandle souceConnectionHandle)
        {
            if (destinationDataItems.Count() != sourceDataItems.Count())
            {
                throw new ArgumentException("Source and destination collection size not the same.");
            }

            for (var i = 0; i < destinationDataItems.Count(); i++)
            {
                DataItemId sourceDataId = sourceDataItems.ElementAt(i).DataId;
                // The casts require DataProviderItem instances; other implementations throw
                // InvalidCastException.
                var sourceId = ((DataProviderItem)sourceDataItems.ElementAt(i)).Id;
                var destinationId = ((DataProviderItem)destinationDataItems.ElementAt(i)).Id;

                if (!this.dataItemIdDictionaries[souceConnectionHandle].ContainsKey(sourceDataId))
                {
                    // Each item kind gets its own inner map on first use.
                    this.dataItemIdDictionaries[souceConnectionHandle][sourceDataId] = new Dictionary<int, int>();
                }

                // An existing mapping is never overwritten, so the first import of a foreign id
                // fixes its local id.
                if (!this.dataItemIdDictionaries[souceConnectionHandle][sourceDataId].ContainsKey(sourceId))
                {
                    this.dataItemIdDictionaries[souceConnectionHandle][sourceDataId][sourceId] = destinationId;
                }
            }
        }

        /// <summary>
        /// Both null means nothing to record, and exactly one null throws ArgumentException.
        /// Otherwise the source audiogram id is mapped to the destination id unless a mapping
        /// already exists. Both values must be AudiogramData instances for the casts.
        /// </summary>
        private void UpdateDependencyDictionaries(IAudiogramData destinationAudiogramData, IAudiogramData sourceAudiogramData, ConnectionHandle sourceConnectionHandle)
        {
            if (destinationAudiogramData == null && sourceAudiogramData == null)
            {
                return;
            }

            if (destinationAudiogramData == null && sourceAudiogramData != null)
            {
                throw new ArgumentException("Destination audiogram is null but source is not null.");
            }

            if (destinationAudiogramData != null && sourceAudiogramData == null)
            {
                throw new ArgumentException("Source audiogram is null but destination is not null.");
            }

            var sourceAudiogramId = ((AudiogramData)sourceAudiogramData).Id;

            // Give the calling client the chance to override an existing registration.
            // This is most probably no relevant restriction as only new examination are
            // imported.
            if (!this.audiogramIdDictionaries[sourceConnectionHandle].ContainsKey(sourceAudiogramId))
            {
                this.audiogramIdDictionaries[sourceConnectionHandle][sourceAudiogramId] = ((AudiogramData)destinationAudiogramData).Id;
            }
        }

        /// <summary>
        /// Runs before an import save: creates empty dictionaries for the source handle on its
        /// first import, then gives each destination item and the audiogram the local id mapped
        /// from its source id, or marks it new. On a first import every lookup misses, so
        /// everything is marked new and gets fresh ids.
        /// </summary>
        private void ResolveDependencies(SessionData destinationSessionData, SessionData sourceSessionData)
        {
            if (!this.dataItemIdDictionaries.ContainsKey(sourceSessionData.ConnectionHandle))
            {
                this.dataItemIdDictionaries[sourceSessionData.ConnectionHandle] = new Dictionary<DataItemId, Dictionary<int, int>>();
            }

            if (!this.audiogramIdDictionaries.ContainsKey(sourceSessionData.ConnectionHandle))
            {
                this.audiogramIdDictionaries[sourceSessionData.ConnectionHandle] = new Dictionary<int, int>();
            }

            foreach (DataItemId dataId in StandaloneToolbox.CommonDataIds)
            {
                IDataProviderItem sourceDataItem = sourceSessionData.GetItem(dataId);
                IDataProviderItem destinationDataItem = destinationSessionData.GetItem(dataId);
                this.ResolveDependencies(destinationDataItem, sourceDataItem, sourceSessionData.ConnectionHandle);
            }

            // Sides are those of the destination data, and the source is read for the same side
            // and kind.
            foreach (StrictSide side in destinationSessionData.Data.StrictSides)
            {
                foreach (DataItemId dataId in StandaloneToolbox.SideableDataIds)
                {
                    IDataProviderItem sourceDataItem = sourceSessionData.GetItem(side, dataId);
                    IDataProviderItem destinationDataItem = destinationSessionData.GetItem(side, dataId);
                    this.ResolveDependencies(destinationDataItem, sourceDataItem, sourceSessionData.ConnectionHandle);
                }
            }

            this.ResolveDependencies(destinationSessionData.AudiogramData, sourceSessionData.AudiogramData, sourceSessionData.ConnectionHandle);
        }

        /// <summary>
        /// Both null is fine, but exactly one null throws, because the destination is expected to
        /// mirror the source. The dictionary for connectionHandle must exist, as
        /// ResolveDependencies creates it. Example: with [FittingData][9] = 32 stored, a source
        /// fitting item with id 9 gives the destination id 32; an unknown id marks the destination
        /// new.
        /// </summary>
        private void ResolveDependencies(IDataProviderItem destinationDataItem, IDataProviderItem sourceDataItem, ConnectionHandle connectionHandle)
        {
            if (destinationDataItem == null && sourceDataItem == null)
            {
                return;
            }

            if (destinationDataItem == null)
            {
                throw new ArgumentException("Destination data item is null but source data item is not null.");
            }

            if (sourceDataItem == null)
            {
                throw new ArgumentException("Source data item is null but destination data item is not null.");
            }

            DataItemId dataId = sourceDataItem.DataId;
            var sourceId = ((DataProviderItem)sourceDataItem).Id;
            var destinationDataProviderItem = (DataProviderItem)destinationDataItem;

            if (this.dataItemIdDictionaries[connectionHandle].ContainsKey(dataId) && this.dataItemIdDictionaries[connectionHandle][dataId].ContainsKey(sourceId))
            {
                destinationDataProviderItem.Id = this.dataItemIdDictionaries[connectionHandle][dataId][sourceId];
            }
            else
            {
                destinationDataProviderItem.MarkAsNew();
            }
        }

        /// <summary>
        /// Same lookup for the audiogram: a mapped source id gives the destination the local id, an
        /// unmapped one marks it new, and a mismatched null pair throws ArgumentException.
        /// </summary>
        private void ResolveDependencies(IAudiogramData destinationAudiogramData, IAudiogramData sourceAudiogramData, ConnectionHandle sourceConnectionHandle)
        {
            if (destinationAudiogramData == null && sourceAudiogramData == null)
            {
                return;
            }

            if (destinationAudiogramData == null)
            {
                throw new ArgumentException("Destination audiogram is null but source audiogram is not null.");
            }

            if (sourceAudiogramData == null)
            {
                throw new ArgumentException("Source audiogram is null but destination audiogram is not null.");
            }

            var destinationAudiogram = (AudiogramData)destinationAudiogramData;
            var sourceAudiogramId = ((AudiogramData)sourceAudiogramData).Id;

            if (this.audiogramIdDictionaries[sourceConnectionHandle].ContainsKey(sourceAudiogramId))
            {
                destinationAudiogram.Id = this.audiogramIdDictionaries[sourceConnectionHandle][sourceAudiogramId];
            }
            else
            {
                destinationAudiogram.MarkAsNew();
            }
        }

        #endregion

        #region IDataAccessor Members and Events

        public bool CanProcessFastView
        {
            get { return false; }
        }

        public int MaxFastViewSize
        {
            get { return 0; }
        }

        public string GetServerMachineName()
        {
            return null;
        }

        /// <summary>
        /// Set only by Configure and cleared by Reset; null means unconfigured, which Init reports
        /// as InvalidConnectionKey.
        /// </summary>
        public ConnectionHandle ConnectionHandle
        {
            get;
            private set;
        }

        #region Application Handling

        public ConnectionKey ConnectionKey
        {
            get;
            private set;
        }

        /// <summary>
        /// Must run before Init, and only once per connection: a second call throws until Reset
        /// clears the handle. The user name check comes first, so a key without a user name is
        /// rejected even when already configured.
        /// </summary>
        public void Configure(ConnectionKey connectionKey, ConnectionHandle connectionHandle)
        {
            if (string.IsNullOrEmpty(connectionKey.UserName))
            {
                throw new ArgumentException("User name missing in connection key.");
            }

            if (this.ConnectionHandle != null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Data accessor already configured."));
            }

            this.ConnectionKey = connectionKey;
            this.ConnectionHandle = connectionHandle;
        }

        public bool IsClientReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Becomes true only after Init receives ModuleConnected; Reset sets it back to false.
        /// </summary>
        public bool IsInitialized
        {
            get;
            private set;
        }

        public StandaloneDataAccessor(ILogging logging)
        {
            this.logging = logging;
        }

        /// <summary>
        /// Checks run in order: no handle gives InvalidConnectionKey, a prior success gives
        /// ModuleAlreadyRunning, and a connection string that is not an existing file gives
        /// DatabaseDoesNotExist. Only ModuleConnected from the facade loads the active user and
        /// sets IsInitialized; any other status is returned with IsInitialized still false.
        /// </summary>
        public OasConnectionStatus Init()
        {
            if (this.ConnectionHandle == null)
            {
                return OasConnectionStatus.InvalidConnectionKey;
            }

            if (this.IsInitialized)
            {
                return OasConnectionStatus.ModuleAlreadyRunning;
            }

            // File.Exists also returns false for a null or empty path, which ends in
            // DatabaseDoesNotExist.
            if (!File.Exists(this.ConnectionKey.ConnectionString))
            {
                return OasConnectionStatus.DatabaseDoesNotExist;
            }

            this.standaloneDao = new Standalone.DataAccessFacade(logging.CreateLogger<Galmeria.Office.Standalone.DataAccessFacade>());

            OasConnectionStatus connectionStatus = this.standaloneDao.Initialize(this.ConnectionKey.ConnectionString, this.ConnectionKey.UserName,
                                                                            ApplicationVersion.Major, ApplicationVersion.Minor, this.ConnectionKey.ModuleId, true);
            if (connectionStatus == OasConnectionStatus.ModuleConnected)
            {
                // ActiveUser is built from the user record the facade returns once connected,
                // stamped with this handle.
                IStandaloneUser user = this.standaloneDao.ReadUserData();
                this.ActiveUser = new User(this.ConnectionHandle, user.Name, user.Preference, user.FittingModuleId)
                {
                    Id = user.Id
                };
                this.IsInitialized = true;
            }

            return connectionStatus;
        }

        /// <summary>
        /// Requires a prior successful Init. Disposes the facade, clears all per-connection state
        /// including ConnectionHandle, so Configure must run again before the next Init;
        /// ConnectionKey, IsActivityLoggingEnabled and event subscriptions are kept.
        /// </summary>
        public void Reset()
        {
            this.ThrowIfNotInitialized();

            this.standaloneDao.Dispose();
            this.standaloneDao = null;

            this.ActiveUser = null;
            this.activeClientId = null;
            this.activeSessionIds.Clear();

            this.dataItemIdDictionaries.Clear();
            this.audiogramIdDictionaries.Clear();

            this.ConnectionHandle = null;
            this.IsInitialized = false;

            this.ReleaseCache();
            this.allClients = null;
        }

        public void DisconnectRequestReply(bool accept)
        {
        }

        public void SwitchPatientRequestReply(bool accept)
        {
        }

        public void PassRemProvider(string remSessionId)
        {
            // Not supported
        }

        #endregion

        #region User Management

        public IUser ActiveUser
        {
            get;
            private set;
        }

        /// <summary>
        /// The cast requires the UserId type; an id from another connection throws rather than
        /// reading a different database.
        /// </summary>
        public IUser LoadUser(IUserId userId)
        {
            this.ThrowIfNotInitialized();

            var standaloneUserId = (UserId)userId;
            if (this.ConnectionHandle != standaloneUserId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not load a user from a different db connection");
            }

            IStandaloneUser user = this.standaloneDao.ReadUserData(userId.Id);
            return new User(this.ConnectionHandle, user.Name, user.Preference, user.FittingModuleId)
            {
                Id = user.Id
            };
        }

        /// <summary>
        /// Returns only the users of the connection key's module id, each stamped with this handle.
        /// </summary>
        public IList<IUserId> LoadUserIds()
        {
            this.ThrowIfNotInitialized();

            return this.standaloneDao.ReadAllUserIds(this.ConnectionKey.ModuleId).Select(userId => (IUserId)new UserId(userId, this.ConnectionHandle)).ToList();
        }

        /// <summary>
        /// A user from another connection is deep-copied, stamped with this handle and marked new,
        /// so it is created here with a new id and the caller's object stays unchanged. New users
        /// are created first to obtain an id, then preferences are written for new and existing
        /// users alike.
        /// </summary>
        public IUser SaveUser(IUser user)
        {
            this.ThrowIfNotInitialized();

            var standaloneUser = (User)user;
            if (this.ConnectionHandle != standaloneUser.ConnectionHandle)
            {
                standaloneUser = standaloneUser.DeepCopy();
                standaloneUser.ConnectionHandle = this.ConnectionHandle;
                standaloneUser.MarkAsNew();
            }

            if (standaloneUser.IsNew)
            {
                standaloneUser.Id = this.standaloneDao.CreateUser(standaloneUser.Name, standaloneUser.ModuleId);
            }

            this.standaloneDao.WriteUserPreferences(standaloneUser.Id, standaloneUser.Data);

            // When the saved user is the active one, ActiveUser is replaced so later reads see the
            // saved preferences.
            if (this.ActiveUser != null && user.UserId.Equals(this.ActiveUser.UserId))
            {
                this.ActiveUser = standaloneUser;
            }

            return standaloneUser;
        }
        #endregion

        #region Client management

        public bool IsClientManagementSupported
        {
            get { return true; }
        }

        /// <summary>
        /// The null-conditional calls let Dispose run before Init or after Reset, when either field
        /// is null; it does not clear the other state.
        /// </summary>
        public void Dispose()
        {
            this.standaloneDao?.Dispose();
            this.cachedClientInfo?.Dispose();
        }

        /// <summary>
        /// Returns an unsaved client bound to this accessor; it gets an id only when passed to
        /// SaveClientData.
        /// </summary>
        public IClientData CreateClient()
        {
            this.ThrowIfNotInitialized();

            return new ClientData(this, this.ConnectionHandle);
        }

        public IClientId GetActiveClientId()
        {
            this.ThrowIfNotInitialized();

            return this.activeClientId;
        }

        /// <summary>
        /// A null id clears the active client. Otherwise the id must be a ClientId from this
        /// connection and present in AllClients, which may trigger loading all clients; an unknown
        /// id throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetActiveClientId(IClientId clientId)
        {
            this.ThrowIfNotInitialized();

            if (clientId == null)
            {
                this.activeClientId = null;
            }
            else
            {
                var standaloneClientId = (ClientId)clientId;

                if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
                {
                    throw new InvalidOperationException("Can not make a client active from a different db connection");
                }

                if (this.AllClients.ContainsKey(standaloneClientId.Id))
                {
                    this.activeClientId = clientId;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "Cannot set the active client id to {0} since client id is not available", clientId));
                }
            }
        }

        /// <summary>
        /// Built from the cached client list, so it reflects the database as of the last reload.
        /// </summary>
        public IList<IClientId> LoadClientIds()
        {
            this.ThrowIfNotInitialized();

            return this.AllClients.Values.Select(client => (IClientId)new ClientId(client.Item1.Id, this.ConnectionHandle)).ToList();
        }

        /// <summary>
        /// Loads all clients with their last session summary on first access after a reset to null;
        /// the writers in this class null the field so the next access reloads.
        /// </summary>
        private IDictionary<int, Tuple<IStandAloneClientSummary, IStandaloneSessionSummary>> AllClients
        {
            get
            {
                if (this.allClients == null)
                {
                    this.allClients = this.standaloneDao.RetrieveClientsAndLastSessionSummary();
                }

                return this.allClients;
            }
        }

        /// <summary>
        /// Served from the cached client list without reading the full client record; an unknown id
        /// throws ArgumentException, and the summary is validated before it is returned.
        /// </summary>
        public IClientSummary LoadClientSummary(IClientId clientId)
        {
            if (!this.AllClients.TryGetValue(clientId.Id, out Tuple<IStandAloneClientSummary, IStandaloneSessionSummary> clientAndLastSessionSummary))
            {
                throw new ArgumentException(@"Client Id not found in our list of all clients", nameof(clientId));
            }

            var summary = new ClientSummary(this, clientAndLastSessionSummary.Item1.Id, this.ConnectionHandle)
            {
                BirthDate = clientAndLastSessionSummary.Item1.DateBirth,
                ClientNumber = clientAndLastSessionSummary.Item1.ClientNo,
                FirstName = clientAndLastSessionSummary.Item1.FirstName,
                LastName = clientAndLastSessionSummary.Item1.LastName
            };
            summary.ValidateClientSummary();
            return summary;
        }

        /// <summary>
        /// Returns null when the client has no session, meaning Item2 is null or has id 0; the
        /// session id is built with 0 and Guid.Empty for its other parts, as everywhere else in
        /// this class.
        /// </summary>
        private DataProviderSessionSummary GetLatestSessionSummary(Tuple<IStandAloneClientSummary, IStandaloneSessionSummary> clientAndLastSessionSummary)
        {
            if (clientAndLastSessionSummary.Item2 == null || clientAndLastSessionSummary.Item2.Id == 0)
            {
                return null;
            }
            return CreateSessionSummary(new SessionId(clientAndLastSessionSummary.Item2.Id, 0, Guid.Empty, this.ConnectionHandle), clientAndLastSessionSummary.Item2);
        }

        /// <summary>
        /// Reads the full client record from the database each time rather than from the cached
        /// list, and validates it before returning.
        /// </summary>
        public IClientData LoadClientData(IClientId clientId)
        {
            this.ThrowIfNotInitialized();

            var standaloneClientId = (ClientId)clientId;
            // Casting null yields null, so this catches a null argument; a non-null id of another
            // IClientId type has already thrown InvalidCastException on the cast.
            if (standaloneClientId == null)
            {
                throw new ArgumentNullException(nameof(clientId), @"You must provide a valid client id in order to load the client's data.");
            }

            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not load a client from a different db connection");
            }

            IStandAloneClient client = this.standaloneDao.ReadClient(standaloneClientId.Id);
            var result = CreateClientData(client, standaloneClientId);
            result.ValidateClient();
            return result;
        }

        public void CleanUpAfterClient(IClientId clientId)
        {
        }


        /// <summary>
        /// Deletes the client, then drops its active session entry, invalidates the client cache
        /// and clears the active client when it was the one removed.
        /// </summary>
        public void RemoveClient(IClientId clientId)
        {
            this.ThrowIfNotInitialized();

            var standaloneClientId = (ClientId)clientId;

            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not delete a client from a different db connection");
            }

            this.standaloneDao.DeleteClients(new[] { standaloneClientId.Id });
            this.activeSessionIds.Remove(clientId);
            this.allClients = null;
            if (this.activeClientId != null && this.activeClientId.Equals(clientId))
            {
                this.activeClientId = null;
            }
        }

        /// <summary>
        /// Batch form of RemoveClient: all ids are deleted in one facade call, using each id's Id
        /// value without a connection check.
        /// </summary>
        public void RemoveClients(IList<IClientId> clientIds)
        {
            var standaloneClientIdList = clientIds.Select(cid => cid.Id).ToList();
            this.standaloneDao.DeleteClients(standaloneClientIdList);
            foreach (var cid in clientIds)
            {
                if (this.activeClientId != null && this.activeClientId.Equals(cid))
                {
                    this.activeClientId = null;
                }

                this.activeSessionIds.Remove(cid);
            }

            this.allClients = null;
        }

        /// <summary>
        /// Client data from another connection is deep-copied, bound to this accessor, given an
        /// empty client number and marked new, so it is stored as a new client and the caller's
        /// object is untouched. After SaveClient the id and client number are read back from the
        /// written record.
        /// </summary>
        public IClientData SaveClientData(IClientData clientData)
        {
            this.ThrowIfNotInitialized();

            // Copy everything from current client in case we have different connection handle
            var standaloneclientData = (ClientData)clientData;
            if (standaloneclientData.ConnectionHandle != this.ConnectionHandle)
            {
                standaloneclientData = standaloneclientData.DeepCopy();
                standaloneclientData.DataAccessor = this;
                standaloneclientData.ConnectionHandle = this.ConnectionHandle;
                // Clearing the number leaves the database record's ClientNo, read back after the
                // save, as the number the client ends up with.
                standaloneclientData.ClientNumber = string.Empty;
                standaloneclientData.MarkAsNew();
            }

            IStandAloneClient client = CreateStandAloneClient(standaloneclientData);

            this.standaloneDao.SaveClient(client);

            DataToolbox.SetId(standaloneclientData, client.Id);
            DataToolbox.SetConnectionHandle(standaloneclientData, this.ConnectionHandle);

            // Client-Number: read id back immediatelly in order to update our internal id.
            standaloneclientData.ClientNumber = client.ClientNo;
            // The client list may have changed, so the cache is dropped.
            this.allClients = null;

            return standaloneclientData;
        }

        /// <summary>
        /// Returns null when the database finds no session with a client profile for the client.
        /// The loaded session doubles as its own summary, so a session id of 0 gives a null
        /// summary.
        /// </summary>
        public ISessionData LoadLatestClientProfile(IClientId clientId, int? formatVersion = null)
        {
            this.ThrowIfNotInitialized();

            var standaloneClientId = (ClientId)clientId;
            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not load the latest client profile data from a different db connection");
            }

            ISessionData sessionData = null;

            // The format version is somewhat confusing here: it is the format version of the session data where the
            // client profile has been stored. Not the one of the client profile itself. Therefore, if the user tries
            // to access a new client profile the search is limited to the current data access module.
            // If a client profile is available for the current data access module the latter is taken; if not the latest
            // available from any other data access module is supported providing backwards compatibility.
            ISession standaloneSession = this.standaloneDao.RetrieveLatestClientProfileSession(standaloneClientId.Id, formatVersion);
            if (standaloneSession != null)
            {
                var sessionSummary = CreateSessionSummary(new SessionId(standaloneSession.Id, 0, Guid.Empty, this.ConnectionHandle), standaloneSession);
                sessionData = this.CreateSessionData(standaloneSession, sessionSummary);
            }

            return sessionData;
        }

        #endregion

        #region Sessions

        public bool IsSessionManagementSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Creates session data in memory only; nothing is written until SaveSessionData. Both the
        /// client and any base session must belong to this connection. The summary gets the current
        /// time and the connection key's module id, and the base session is stored through Clone.
        /// </summary>
        public ISessionData CreateSessionData(IClientId clientId, ISessionData baseSession)
        {
            this.ThrowIfNotInitialized();

            var standaloneClientId = (ClientId)clientId;
            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not create session data for a client from a different db connection");
            }

            var standaloneBaseSession = (SessionData)baseSession;
            if (standaloneBaseSession != null && standaloneBaseSession.ConnectionHandle != this.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not base session data on session data from a different db connection");
            }

            var standaloneSessionSummary = new DataProviderSessionSummary
                                           {
                                               CreationDate = DateTime.Now,
                                               ModuleId = this.ConnectionKey.ModuleId
                                           };
            var sessionData = new SessionData(this.ConnectionHandle, standaloneSessionSummary);
            if (baseSession != null)
            {
                sessionData.BaseSessionData = baseSession.Clone();
            }

            return sessionData;
        }

        /// <summary>
        /// Returns null when no active session was set for the client; no connection check is made.
        /// </summary>
        public ISessionId GetActiveSessionId(IClientId clientId)
        {
            this.ThrowIfNotInitialized();

            ISessionId result = null;
            if (this.activeSessionIds.ContainsKey(clientId))
            {
                result = this.activeSessionIds[clientId];
            }

            return result;
        }

        /// <summary>
        /// A null session id is stored as a value; RemoveSessionData checks for such null entries.
        /// </summary>
        public void SetActiveSessionId(IClientId clientId, ISessionId sessionId)
        {
            this.ThrowIfNotInitialized();

            if (clientId == null)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            this.activeSessionIds[clientId] = sessionId;
        }

        /// <summary>
        /// Ids are built with 0 and Guid.Empty for the parts the standalone database does not
        /// supply.
        /// </summary>
        public IList<ISessionId> LoadSessionIds(IClientId clientId)
        {
            this.ThrowIfNotInitialized();

            var standaloneClientId = (ClientId)clientId;
            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not load a client from a different db connection");
            }

            return this.standaloneDao.RetrieveSessionIds(standaloneClientId.Id).Select(id => (ISessionId)new SessionId(id, 0, Guid.Empty, this.ConnectionHandle)).ToList();
        }

        /// <summary>
        /// The summary is built from the loaded session itself, so a loaded session with id 0 gives
        /// session data with a null summary.
        /// </summary>
        public ISessionData LoadSessionData(IClientId clientId, ISessionId sessionId)
        {
            this.ThrowIfNotInitialized();

            var standaloneClientId = (ClientId)clientId;
            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not load a session from a different db connection");
            }

            ISession standaloneSession = this.standaloneDao.LoadSession(sessionId.Id);
            var sessionSummary = CreateSessionSummary(sessionId, standaloneSession);
            return this.CreateSessionData(standaloneSession, sessionSummary);
        }

        /// <summary>
        /// Caches all session summaries of one client in ClientInfo. IClientId values are compared
        /// with != as interface references, so only the same id instance reuses the cache. Example:
        /// asking for client A, then B, then A again loads summaries three times. An unknown
        /// session id throws KeyNotFoundException from the dictionary lookup.
        /// </summary>
        public IDataProviderSessionSummary LoadSessionSummary(IClientId clientId, ISessionId sessionId)
        {
            this.ThrowIfNotInitialized();

            var standaloneClientId = (ClientId)clientId;
            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not load a session summary from a different db connection");
            }

            if (sessionId == null)
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (this.cachedClientInfo == null || this.cachedClientInfo.ClientId != clientId)
            {
                this.ReleaseCache();
                this.cachedClientInfo = new ClientInfo(clientId, this);
            }

            return CreateSessionSummary(sessionId, this.cachedClientInfo.SessionSummaries[sessionId.Id]);
        }

        /// <summary>
        /// Drops the one-client summary cache; the next LoadSessionSummary rebuilds it.
        /// </summary>
        private void ReleaseCache()
        {
            if (this.cachedClientInfo != null)
            {
                this.cachedClientInfo.Dispose();
                this.cachedClientInfo = null;
            }
        }

        /// <summary>
        /// Negative ids, ids from another connection and clients missing from the cached list all
        /// answer false instead of throwing; only a known client reaches the database query.
        /// </summary>
        public bool HasFittingSessions(IClientId clientId)
        {
            this.ThrowIfNotInitialized();

            if (clientId.Id < 0)
            {
                return false;
            }

            var standaloneClientId = (ClientId)clientId;
            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                return false;
            }

            if (!this.AllClients.ContainsKey(clientId.Id))
            {
                return false;
            }

            return this.standaloneDao.HasFittingSessions(standaloneClientId.Id);
        }

        /// <summary>
        /// A negative id returns null, a foreign id or unknown client throws, and the result comes
        /// from the cached last session summary without a further database query.
        /// </summary>
        public IDataProviderSessionSummary LoadLastFittingSessionSummary(IClientId clientId)
        {
            this.ThrowIfNotInitialized();

            if (clientId.Id < 0)
            {
                return null;
            }

            var standaloneClientId = (ClientId)clientId;
            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not load a session summary from a different db connection");
            }

            if (!this.AllClients.ContainsKey(clientId.Id))
            {
                throw new ArgumentException(@"Client Id not found in our list of all clients", nameof(clientId));
            }

            return this.GetLatestSessionSummary(this.AllClients[clientId.Id]);
        }

        /// <summary>
        /// Both the client id and the session id must belong to this connection. The active session
        /// entry is dropped only when it equals the removed session, and the client cache is
        /// invalidated since the last session may change.
        /// </summary>
        public void RemoveSessionData(IClientId clientId, ISessionId sessionId)
        {
            this.ThrowIfNotInitialized();

            var standaloneClientId = (ClientId)clientId;
            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not remove session data from a different db connection");
            }

            var standaloneSessionSummary = (SessionId)sessionId;
            if (this.ConnectionHandle != standaloneSessionSummary.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not remove session data from a different db connection");
            }

            if (this.activeSessionIds.ContainsKey(clientId) && this.activeSessionIds[clientId] != null && this.activeSessionIds[clientId].Equals(sessionId))
            {
                this.activeSessionIds.Remove(clientId);
            }
            this.standaloneDao.RemoveSession(standaloneSessionSummary.Id);
            this.allClients = null;
        }

        /// <summary>
        /// Central save path. Null session data saves an empty new session for the connection's
        /// module, and data from another connection is imported and returned early. Otherwise a
        /// database session is chosen: a new one for new data, the stored one for existing data, or
        /// the base session's stored record when a base session is set. The data is then written
        /// into it, audiogram dirty flags and ids are adjusted on ActiveSession, the session is
        /// saved, ids are read back and both caches are cleared.
        /// </summary>
        public ISessionData SaveSessionData(IClientId clientId, ISessionData sessionData)
        {
            this.ThrowIfNotInitialized();

            var standaloneClientId = (ClientId)clientId;
            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not save data from a different db connection");
            }

            var standaloneSessionData = (SessionData)sessionData;

            if (standaloneSessionData == null)
            {
                // The empty session data gets this handle, so it continues on the normal save path
                // below.
                var standaloneSessionSummary = new DataProviderSessionSummary { ModuleId = this.ConnectionKey.ModuleId };
                standaloneSessionData = new SessionData(this.ConnectionHandle, standaloneSessionSummary);
            }
            else
            {
                if (standaloneSessionData.ConnectionHandle != this.ConnectionHandle)
                {
                    // The import result is a copy with local ids; the caller's session data keeps
                    // its foreign handle.
                    return this.ImportSessionData(standaloneClientId, standaloneSessionData);
                }
            }

            ISession standaloneDaoSession;
            if (standaloneSessionData.BaseSessionData == null)
            {
                if (standaloneSessionData.IsNew)
                {
                    standaloneDaoSession = this.standaloneDao.PrepareNewSession(standaloneClientId.Id, this.ConnectionKey.ModuleId);
                }
                else
                {
                    standaloneDaoSession = this.standaloneDao.LoadSession(standaloneSessionData.SessionSummary.SessionId.Id);
                    // Assigning the client id saves the loaded session under the client given
                    // here.
                    standaloneDaoSession.ClientId = standaloneClientId.Id;
                    this.standaloneDao.ActiveSession = standaloneDaoSession;
                }
            }
            else
            {
                // With a base session the data is written into the record loaded for the base
                // session's id, and that record is made the active session.
                standaloneDaoSession = this.standaloneDao.LoadSession(standaloneSessionData.BaseSessionData.SessionSummary.SessionId.Id);
                this.standaloneDao.ActiveSession = standaloneDaoSession;
            }

            // Update Standalone DB session with session data
            standaloneSessionData.PrepareStandaloneSession(standaloneDaoSession);

            // Special audiogram handling requires context information about the daoSession
            this.ApplySaveAudiogramStrategy(standaloneSessionData, this.standaloneDao.ActiveSession);

            // Actually save the session within the Standalone DB
            this.standaloneDao.SaveSession();

            // Update the ids of the session data item after the save within the Standalone DB
            this.UpdateIdsAndConnectionHandle(standaloneSessionData, this.standaloneDao.ActiveSession, this.ConnectionHandle);

            // Last-session summaries and session lists may have changed, so both caches are
            // invalidated.
            this.allClients = null;
            this.ReleaseCache();

            return standaloneSessionData;
        }

        public bool IsSessionPreselectedByOfficeSystem
        {
            get { return false; }
        }

        #endregion

        #region Instrument logging

        /// <summary>
        /// Writes a logging item not tied to a session. The item must have the DataLogging kind,
        /// and an item already saved on this connection throws; a new item or one from another
        /// connection is written as a new record. The new id and this handle are set on the
        /// caller's item, not on the copy. Example: a new item with a null handle is written
        /// directly and receives the database id.
        /// </summary>
        public void AddInstrumentLogging(IClientId clientId, IDataProviderItem instrumentLoggingData)
        {
            this.ThrowIfNotInitialized();

            var standaloneClientId = (ClientId)clientId;
            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not save data from a different db connection");
            }

            if (instrumentLoggingData.DataId != DataItemId.DataLogging)
            {
                throw new ArgumentOutOfRangeException(nameof(instrumentLoggingData), instrumentLoggingData.DataId, "The data id is not correct.");
            }

            var dataProviderItem = (DataProviderItem)instrumentLoggingData;
            if (!dataProviderItem.IsNew && this.ConnectionHandle == dataProviderItem.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not save data which was previously already saved.");
            }

            // Items with a null handle are written without a copy.
            if (dataProviderItem.ConnectionHandle != null && this.ConnectionHandle != dataProviderItem.ConnectionHandle)
            {
                dataProviderItem = dataProviderItem.DeepCopy();
            }

            int instrumentLoggingId = this.standaloneDao.CreateInstrumentLogging(standaloneClientId.Id, dataProviderItem.Data, dataProviderItem.CreationDate,
                                                                            dataProviderItem.Description, dataProviderItem.DataFormatVersion);
            DataToolbox.SetId(instrumentLoggingData, instrumentLoggingId);
            DataToolbox.SetConnectionHandle(instrumentLoggingData, this.ConnectionHandle);
        }

        /// <summary>
        /// Returns only loggings not tied to a session; a missing format version becomes 0.
        /// </summary>
        public IList<IDataProviderItem> LoadAllInstrumentLoggings(IClientId clientId)
        {
            this.ThrowIfNotInitialized();

            var standaloneClientId = (ClientId)clientId;
            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not load data from a different db connection");
            }

            return (from instrumentLogging in this.standaloneDao.RetrieveAllSessionlessInstrumentLoggingData(standaloneClientId.Id)
                    select new DataProviderItem
                    {
                        Id = instrumentLogging.Id,
                        ConnectionHandle = this.ConnectionHandle,
                        DataId = DataItemId.DataLogging,
                        Data = instrumentLogging.Data,
                        CreationDate = instrumentLogging.DateCreated,
                        Description = instrumentLogging.Description,
                        DataFormatVersion = instrumentLogging.DataFormatVersion.GetValueOrDefault(),
                    }).Cast<IDataProviderItem>().ToList();
        }

        #endregion

        #region Audiograms

        /// <summary>
        /// Events start with an empty handler, so raising one needs no null check.
        /// </summary>
        public event EventHandler NewAudiogram = (s, a) => { };

        /// <summary>
        /// Returns null when the client has no session with an audiogram or that session has no
        /// audiogram XML; the id is set from the session's per-side ids through the converter.
        /// </summary>
        public IAudiogramData LoadLatestAudiogram(IClientId clientId)
        {
            this.ThrowIfNotInitialized();

            var standaloneClientId = (ClientId)clientId;
            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not load the latest audiogram data from a different db connection");
            }

            ISession standaloneSession = this.standaloneDao.RetrieveLatestAudiogramSession(standaloneClientId.Id);
            IAudiogramData audiogramData = this.CreateAudiogramData(standaloneSession, this.ConnectionHandle);
            if (audiogramData != null && standaloneSession != null)
            {
                DataToolbox.SetId(audiogramData, this.audiogramIdConverter.GetOasAudiogramId(standaloneSession.AudiogramId));
            }

            return audiogramData;
        }

        /// <summary>
        /// The combined office id is split into left and right database ids, and the session
        /// holding that pair is loaded; a null session gives a null result.
        /// </summary>
        public IAudiogramData GetAudiogram(int officeAudiogramId)
        {
            this.ThrowIfNotInitialized();

            // Create the id's from the combined office audiogram id
            int idLeft = this.audiogramIdConverter.GetStandaloneDaoAudiogramId(officeAudiogramId, StrictSide.Left);
            int idRight = this.audiogramIdConverter.GetStandaloneDaoAudiogramId(officeAudiogramId, StrictSide.Right);

            // Load the session containing our audiogram
            ISession session = this.standaloneDao.RetrieveAudiogram(idLeft, idRight);

            return this.CreateAudiogramData(session, this.ConnectionHandle);
        }

        /// <summary>
        /// One entry per retrieved session; an entry is null when its session has no audiogram XML
        /// on any side.
        /// </summary>
        public IAudiogramData[] GetAllAudiograms(IClientId clientId)
        {
            this.ThrowIfNotInitialized();

            var standaloneClientId = (ClientId)clientId;
            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not load audiogram data from a different db connection");
            }

            return this.standaloneDao.RetrieveAllAudiograms(standaloneClientId.Id).Select(session => this.CreateAudiogramData(session, this.ConnectionHandle)).ToArray();
        }

        #endregion

        #region Update

        public event EventHandler<ClientEventArgs> ClientUpdated = (s, a) => { };

        public event EventHandler<SessionEventArgs> SessionRemoved = (s, a) => { };

        public event EventHandler<ConnectionKeyEventArgs> DisconnectRequest = (s, a) => { };

        public event EventHandler<ConnectionKeyEventArgs> SwitchPatientRequest = (s, a) => { };

        public event EventHandler<bool> SwitchPatientComplete = (s, a) => { };

        #endregion

        #region Remote Fitting

        /// <summary>
        /// Remote fitting data is not stored here; after the initialization check null is returned.
        /// </summary>
        public IRemData LoadLatestRemData(IClientId clientId)
        {
            this.ThrowIfNotInitialized();
            return null;
        }

        public IRemData LoadLatestRemDataByModuleId(IClientId clientId, int moduleId)
        {
            this.ThrowIfNotInitialized();
            return null;
        }

        public object RetrieveOasBackdoor()
        {
            return null;
        }
        #endregion

        public bool IsModuleManagementSupported
        {
            get { return true; }
        }

        public IOasModuleManager ModuleManager
        {
            get
            {
                if (this.moduleManager == null)
                {
                    this.moduleManager = new StandaloneModuleManager();
                }

                return this.moduleManager;
            }
        }

        #region Activity log

        public bool IsActivityLoggingSupported => true;
        public bool IsActivityLoggingEnabled { get; set; }

        /// <summary>
        /// Reads the count from the facade, which exists only after Init.
        /// </summary>
        public int GetNumberOfLogEntries => this.standaloneDao.NumberOfLoggedActivities();

        public IOfficeImcAccessor ImcAccessor => null;

        public IEnumerable<IActivityLogEntry> LogEntries()
        {
            return this.RetrieveActivityLogEntries();
        }

        /// <summary>
        /// A null client id throws; a negative id is passed on and, given the default of
        /// RetrieveActivityLogEntries, returns the entries of all clients.
        /// </summary>
        public IEnumerable<IActivityLogEntry> LogEntries(IClientId clientId)
        {
            if (clientId == null)
            {
                throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture,
                                      "Standalone DB data accessor activity log entry client id not initialized."));
            }

            return this.RetrieveActivityLogEntries(clientId.Id);
        }

        /// <summary>
        /// A negative client id, -1 by default, reads the whole log, and any other value only that
        /// client's entries. Each record becomes an ActivityLogEntry whose user and client ids are
        /// rebuilt with this handle, collected into a list.
        /// </summary>
        private IEnumerable<IActivityLogEntry> RetrieveActivityLogEntries(int clientId = -1)
        {
            IEnumerable<ActivityLoggingRecord> logEntries =
                    clientId < 0 ? this.standaloneDao.RetrieveActivityLog() : this.standaloneDao.RetrieveActivityLog(clientId);

            var results = new List<IActivityLogEntry>();
            foreach (ActivityLoggingRecord logEntry in logEntries)
            {
                var newEntry = new ActivityLogEntry(logEntry.Operation, this.ConnectionHandle)
                {
                    UserId = new UserId(logEntry.LogUserId, this.ConnectionHandle),
                    UserName = logEntry.LogUserName,
                    ClientId = new ClientId(logEntry.ClientId, this.ConnectionHandle),
                    ClientNumber = logEntry.ClientNumber,
                    CreationDate = logEntry.LogDate,
                    Id = logEntry.Id
                };
                results.Add(newEntry);
            }

            return results;
        }

        /// <summary>
        /// When logging is disabled the entry is returned unchanged and nothing is written. A
        /// non-ActivityLogEntry gives null, and missing client or user ids throw. An entry from
        /// another connection is copied without its Id; an entry from this connection that is not
        /// new throws, so only new entries reach the database. The Id is read back from the record
        /// after LogActivity.
        /// </summary>
        public IActivityLogEntry WriteLogEntry(IActivityLogEntry logEntry)
        {
            if (!this.IsActivityLoggingEnabled)
            {
                return logEntry;
            }

            // Only ActivityLogEntry expected
            var standaloneLogEntry = logEntry as ActivityLogEntry;
            if (standaloneLogEntry == null)
            {
                return null;
            }

            if (standaloneLogEntry.ClientId == null || logEntry.UserId == null)
            {
                throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture,
                                      "Standalone DB data accessor activity log entry client/user id not initialized."));
            }

            // Create a new log entry with the proper connection handle if not yet existing or accessed from another connection
            if (standaloneLogEntry.ConnectionHandle != this.ConnectionHandle)
            {
                standaloneLogEntry = new ActivityLogEntry(standaloneLogEntry.Action, this.ConnectionHandle)
                {
                    UserId = standaloneLogEntry.UserId,
                    UserName = standaloneLogEntry.UserName,
                    ClientId = standaloneLogEntry.ClientId,
                    ClientNumber = standaloneLogEntry.ClientNumber,
                    CreationDate = standaloneLogEntry.CreationDate
                };
            }

            // Make sure only new entries are logged - boundary checking for client/user resource cannot generally been done
            if (!standaloneLogEntry.IsNew)
            {
                throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture,
                                      "Standalone DB data accessor activity log only new entries are allowed to be logged."));
            }

            var activityLog = new ActivityLoggingRecord
            {
                LogUserId = standaloneLogEntry.UserId.Id,
                LogUserName = standaloneLogEntry.UserName,
                ClientId = standaloneLogEntry.ClientId.Id,
                ClientNumber = standaloneLogEntry.ClientNumber,
                LogDate = standaloneLogEntry.CreationDate,
                Operation = standaloneLogEntry.Action,
                Id = standaloneLogEntry.Id
            };

            this.standaloneDao.LogActivity(activityLog);

            // The record's Id after LogActivity is copied onto the returned entry.
            standaloneLogEntry.Id = activityLog.Id;

            return standaloneLogEntry;
        }
        #endregion

        /// <summary>
        /// Same mapping as LoadAllInstrumentLoggings, using the in-situ RECD records and kind; a
        /// missing format version becomes 0.
        /// </summary>
        public IList<IDataProviderItem> LoadAllInSituRECDMeasurementData(IClientId clientId)
        {
            this.ThrowIfNotInitialized();

            var standaloneClientId = (ClientId)clientId;
            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not load data from a different db connection");
            }

            return (from inSituRECDMeasurement in this.standaloneDao.RetrieveAllInSituRECDMeasurementData(standaloneClientId.Id)
                    select new DataProviderItem
                    {
                        Id = inSituRECDMeasurement.Id,
                        ConnectionHandle = this.ConnectionHandle,
                        DataId = DataItemId.InSituRECDMeasurement,
                        Data = inSituRECDMeasurement.Data,
                        CreationDate = inSituRECDMeasurement.DateCreated,
                        Description = inSituRECDMeasurement.Description,
                        DataFormatVersion = inSituRECDMeasurement.DataFormatVersion.GetValueOrDefault()
                    }).Cast<IDataProviderItem>().ToList();
        }

        /// <summary>
        /// Same rules as AddInstrumentLogging: the kind must be InSituRECDMeasurement, items
        /// already saved on this connection throw, foreign items are deep-copied, and the caller's
        /// item receives the new id and this handle.
        /// </summary>
        public void AddInSituRECDMeasurementData(IClientId clientId, IDataProviderItem measurementData)
        {
            this.ThrowIfNotInitialized();

            var standaloneClientId = (ClientId)clientId;
            if (this.ConnectionHandle != standaloneClientId.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not save data from a different db connection");
            }

            if (measurementData.DataId != DataItemId.InSituRECDMeasurement)
            {
                throw new ArgumentOutOfRangeException(nameof(measurementData), measurementData.DataId, "The data id is not correct.");
            }

            var dataProviderItem = (DataProviderItem)measurementData;
            if (!dataProviderItem.IsNew && this.ConnectionHandle == dataProviderItem.ConnectionHandle)
            {
                throw new InvalidOperationException("Can not save data which was previously already saved.");
            }

            if (dataProviderItem.ConnectionHandle != null && this.ConnectionHandle != dataProviderItem.ConnectionHandle)
            {
                dataProviderItem = dataProviderItem.DeepCopy();
            }

            int dataLoggingId = this.standaloneDao.CreateInSituRECDMeasurement(standaloneClientId.Id, dataProviderItem.Data, dataProviderItem.CreationDate,
                                                                          dataProviderItem.Description, dataProviderItem.DataFormatVersion);
            DataToolbox.SetId(measurementData, dataLoggingId);
            DataToolbox.SetConnectionHandle(measurementData, this.ConnectionHandle);

        }
        #endregion

        #region Embedded ClientInfo class

        /// <summary>
        /// Snapshot of one client's session summaries, read from the facade when constructed;
        /// Dispose only sets IsDisposed.
        /// </summary>
        private class ClientInfo : IDisposable
        {
            public ClientInfo(IClientId clientId, StandaloneDataAccessor standaloneDataAccessor)
            {
                this.ClientId = clientId;
                this.StandaloneDataAccessor = standaloneDataAccessor;
                // Summaries are loaded once; the accessor releases this cache after
                // SaveSessionData so later reads see new sessions.
                this.SessionSummaries = this.StandaloneDataAccessor.standaloneDao.RetrieveAllSessionSummaries(clientId.Id);
            }

            public IClientId ClientId
            {
                get;
                private set;
            }

            private StandaloneDataAccessor StandaloneDataAccessor
            {
                get;
                set;
            }

            /// <summary>
            /// Keyed by session id, as LoadSessionSummary indexes it with sessionId.Id.
            /// </summary>
            public IDictionary<int, IStandaloneSessionSummary> SessionSummaries
            {
                get;
                private set;
            }

            private bool IsDisposed
            {
                get;
                set;
            }

            public void Dispose()
            {
                this.IsDisposed = true;
            }
        }
        #endregion
    }
}
