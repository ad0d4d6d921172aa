/*
 * Moves NOAH file actions into per-session data and back out again, and tracks which data items
 * depend on which. On import, ProcessIncomingActionFromNhaDao converts an action into an
 * IntermediateDataItem, places it in the session via AddPersistentDataToSession, merges its
 * dependency ids into the session and registers it in the client's KnownDataItems by id.
 * ConvertToOasDependencies later pulls those known items back into a session by id. On export,
 * ConvertToNoahDependencies and ProcessOutgoingIntermediateDataItem attach dependency ids, summary
 * payloads and the fitting software generation to each outgoing item. The other helpers prune
 * empty sessions, count a client's items and read the client directory from a file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using Galmeria.Office.DataProvider;
using Galmeria.Office.NhaFileCommon;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    internal static class NhaFileHelpers
    {
        /// <summary>
        /// Records on the intermediate item the ids of the items its data item needs. ClientProfile
        /// needs the audiogram. SelectionData also needs the common ClientProfile. FittingData adds
        /// the SelectionData found in dataItems and the common RemoteControl. RemoteControl needs
        /// the ClientProfile plus both sides' SelectionData. Any lookup that finds nothing yields
        /// 0, which AddDependencyIfNeeded skips.
        /// </summary>
        public static void ConvertToNoahDependencies(IntermediateDataItem intermediateDataItem, IEnumerable<IDataProviderItem> dataItems, SessionInformation sessionInformation)
        {
            // Audiograms are not DataProviderItem, so they get no dependencies here.
            DataProviderItem dataItem = intermediateDataItem.dataItem as DataProviderItem;
            if (dataItem != null)
            {
                switch (dataItem.DataId)
                {
                    case DataItemId.ClientProfile:
                        AddDependencyIfNeeded(intermediateDataItem, GetAudiogramId(sessionInformation));
                        break;
                    case DataItemId.SelectionData:
                        AddDependencyIfNeeded(intermediateDataItem, GetAudiogramId(sessionInformation));
                        AddDependencyIfNeeded(intermediateDataItem, GetDataItemIdByType(sessionInformation.SessionData.CommonData, DataItemId.ClientProfile));
                        break;
                    case DataItemId.FittingData:
                        AddDependencyIfNeeded(intermediateDataItem, GetAudiogramId(sessionInformation));
                        AddDependencyIfNeeded(intermediateDataItem, GetDataItemIdByType(sessionInformation.SessionData.CommonData, DataItemId.ClientProfile));
                        // Unlike the other lookups, this selection data is searched in the
                        // caller's collection, not in the session.
                        AddDependencyIfNeeded(intermediateDataItem, GetDataItemIdByType(dataItems, DataItemId.SelectionData));
                        AddDependencyIfNeeded(intermediateDataItem, GetDataItemIdByType(sessionInformation.SessionData.CommonData, DataItemId.RemoteControl));
                        break;
                    case DataItemId.RemoteControl:
                        AddDependencyIfNeeded(intermediateDataItem, GetDataItemIdByType(sessionInformation.SessionData.CommonData, DataItemId.ClientProfile));
                        AddDependencyIfNeeded(intermediateDataItem, GetDataItemIdByType(sessionInformation.SessionData.Data.Left, DataItemId.SelectionData));
                        AddDependencyIfNeeded(intermediateDataItem, GetDataItemIdByType(sessionInformation.SessionData.Data.Right, DataItemId.SelectionData));
                        break;
                    case DataItemId.MeasurementData:
                    case DataItemId.DataLogging:
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Ids of 0 or below mean "not found" and are ignored. An id already in the list is not
        /// added again, so calling this twice with id 17 leaves a single entry 17.
        /// </summary>
        public static void AddDependencyIfNeeded(this IntermediateDataItem intermediateDataItem, int dependency)
        {
            if (dependency > 0 && !intermediateDataItem.Dependecies.Contains(dependency))
            {
                intermediateDataItem.Dependecies.Add(dependency);
            }
        }

        /// <summary>
        /// Returns the session audiogram's Id, or 0 when the session has no AudiogramData of that
        /// concrete type.
        /// </summary>
        public static int GetAudiogramId(SessionInformation sessionInformation)
        {
            int id = 0;
            AudiogramData audiogramData = sessionInformation.SessionData.AudiogramData as AudiogramData;
            if (audiogramData != null)
            {
                id = audiogramData.Id;
            }
            return id;
        }

        /// <summary>
        /// Returns the Id of the first item whose DataId matches itemType. A null collection, an
        /// empty one or no match gives 0. Every element is cast to DataProviderItem before
        /// filtering.
        /// </summary>
        public static int GetDataItemIdByType(IEnumerable<IDataProviderItem> dataItems, DataItemId itemType)
        {
            if (dataItems != null)
            {
                return (from dataItem in dataItems.Cast<DataProviderItem>()
                        where dataItem.DataId == itemType
                        select dataItem.Id).FirstOrDefault();
            }
            return 0;
        }

        /// <summary>
        /// Deletes every session with no audiogram, no common items and no items on either side. A
        /// side counts as empty when Data is null, the side is absent or it holds no items.
        /// </summary>
        public static void RemoveEmptySessions(ClientInformation clientInfo)
        {
            // The ids are collected into a list first, so the Sessions dictionary is not changed
            // while it is being enumerated, which would throw.
            foreach (ISessionId sessionId in
                        clientInfo.Details.Sessions.Values
                        .Where(session => (session.SessionData.AudiogramData == null)&&
                            ((session.SessionData.CommonData == null || !session.SessionData.CommonData.Any()) &&
                             (session.SessionData.Data == null || !session.SessionData.Data.HasLeft || !session.SessionData.Data.Left.Any()) &&
                             (session.SessionData.Data == null || !session.SessionData.Data.HasRight || !session.SessionData.Data.Right.Any())))
                        .Select(session => session.SessionData.SessionSummary.SessionId)
                        .ToList()
                    )
            {
                clientInfo.Details.Sessions.Remove(sessionId);
            }
        }

        /// <summary>
        /// Imports one action into the session. Data type code 1 goes through the audiogram
        /// converter and becomes a Side.Both item; every other code goes through the general action
        /// converter. A null result from either is only counted as unimported. A converted item is
        /// stored in the session, and its dependencies are merged into the session's list without
        /// duplicates. It is then registered in KnownDataItems under its data item's id, so
        /// ConvertToOasDependencies can find it later.
        /// </summary>
        internal static void ProcessIncomingActionFromNhaDao(INoahAction action, SessionInformation sessionInformation)
        {
            IntermediateDataItem intermediateDataItem = null;
            if (action.DataTypeCode == 1)
            {
                AudiogramData audiogramData = NoahAudiogramConverter.NoahActionToAudiogramData(action);
                if (audiogramData != null)
                {
                    intermediateDataItem = new IntermediateDataItem
                    {
                        dataItem = audiogramData,
                        side = Side.Both,
                        ModuleId = action.ModuleId,
                        ActionGroup = action.ActionGroup
                    };
                }
            }
            else
            {
                intermediateDataItem = NhaFileActionDataItemConverter.ToIntermediateDataItem(action);
            }
            if (intermediateDataItem != null)
            {
                AddPersistentDataToSession(sessionInformation, intermediateDataItem);
                // The session's module id is taken from the item only while the summary's module
                // id is at or below 65543.
                if (sessionInformation.SessionData.SessionSummary.ModuleId <= 65543)
                {
                    sessionInformation.SessionData.ModuleId = (int)intermediateDataItem.ModuleId;
                }
                foreach (int dependency in intermediateDataItem.Dependecies)
                {
                    if (!sessionInformation.Dependencies.Contains(dependency))
                    {
                        sessionInformation.Dependencies.Add(dependency);
                    }
                }
                // An action whose id is already in KnownDataItems is not registered again. It is
                // logged as an InvalidActionId data error stamped with the item's ActionGroup and
                // counted as unimported.
                if (!sessionInformation.ClientInformation.Details.KnownDataItems.ContainsKey(intermediateDataItem.dataItem.Id))
                {
                    sessionInformation.ClientInformation.Details.KnownDataItems.Add(intermediateDataItem.dataItem.Id, intermediateDataItem);
                    sessionInformation.ClientInformation.Details.ImportedActionCounter++;
                }
                else
                {
                    MigrationDataError e = new MigrationDataError(MigrationErrorId.InvalidActionId);
                    e.SessionCreationDate = intermediateDataItem.ActionGroup;
                    sessionInformation.ClientInformation.Details.DataErrors.Add(e);
                    sessionInformation.ClientInformation.Details.UnimportedActionCounter++;
                }
            }
            else
            {
                sessionInformation.ClientInformation.Details.UnimportedActionCounter++;
            }
        }

        /// <summary>
        /// Prepares an item for writing: it attaches the instrument or remote control summary as
        /// additionalDataItem and sets FittingSoftwareGeneration. The two summary steps match
        /// different DataIds, so at most one of them sets additionalDataItem.
        /// </summary>
        public static void ProcessOutgoingIntermediateDataItem(SessionInformation sessionInformation, IntermediateDataItem intermediateData)
        {
            RetrieveInstrumentSummary(sessionInformation, intermediateData);
            RetrieveRemoteControlSummary(sessionInformation, intermediateData);
            FillFittingSoftwareGeneration(sessionInformation, intermediateData);
        }

        /// <summary>
        /// Only SelectionData items get an instrument summary, taken from the selected instrument
        /// on the item's own side. Side.Both items and sides without a selected instrument are left
        /// unchanged. This is the reverse of CreateInstrumentSummary, which reads
        /// additionalDataItem back on import.
        /// </summary>
        static void RetrieveInstrumentSummary(SessionInformation sessionInformation, IntermediateDataItem intermediateData)
        {
            DataProviderItem dataItem = intermediateData?.dataItem as DataProviderItem;
            if (dataItem != null
                && intermediateData.side == Side.Left
                && dataItem.DataId == DataItemId.SelectionData
                && sessionInformation.SessionData.SessionSummary.SelectedInstruments.HasLeft)
            {
                intermediateData.additionalDataItem = NhaSelection.ToDataItem(sessionInformation.SessionData.SessionSummary.SelectedInstruments.Left);
            }

            if (dataItem != null
                && intermediateData.side == Side.Right
                && dataItem.DataId == DataItemId.SelectionData
                && sessionInformation.SessionData.SessionSummary.SelectedInstruments.HasRight)
            {
                intermediateData.additionalDataItem = NhaSelection.ToDataItem(sessionInformation.SessionData.SessionSummary.SelectedInstruments.Right);
            }
        }

        /// <summary>
        /// Attaches the session's remote control summary to RemoteControl items when the session
        /// has one, in the layout built by NhaRemoteControl.ToDataItem.
        /// </summary>
        static void RetrieveRemoteControlSummary(SessionInformation sessionInformation, IntermediateDataItem intermediateData)
        {
            DataProviderItem dataItem = intermediateData?.dataItem as DataProviderItem;
            if (dataItem != null
                && dataItem.DataId == DataItemId.RemoteControl
                && sessionInformation.SessionData.SessionSummary.RemoteControlSummary != null)
            {
                intermediateData.additionalDataItem = NhaRemoteControl.ToDataItem(sessionInformation.SessionData.SessionSummary.RemoteControlSummary);
            }
        }

        /// <summary>
        /// Derives the generation from the item's module id, but only if the session holds a
        /// SelectionData item on some side. Without one the result is Unknown whatever the module.
        /// Module ids not listed also give Unknown.
        /// </summary>
        static void FillFittingSoftwareGeneration(SessionInformation sessionInformation, IntermediateDataItem intermediateData)
        {
            DataProviderItem dataItem = null;

            // Look for a selection data item
            foreach (var side in StrictSide.Sides)
            {
                // Sides are tried in the order StrictSide.Sides yields them, and the first
                // selection item found is used.
                dataItem = sessionInformation.SessionData.GetItem(side, DataItemId.SelectionData) as DataProviderItem;
                if (dataItem != null) break;
            }

            FittingSoftwareGeneration generation = FittingSoftwareGeneration.Unknown;
            if (dataItem != null)
            {
                switch (intermediateData.ModuleId)
                {
                    case ModuleId.LegacyGenieNet:
                        // For LegacyGenieNet the selection item's format version decides: 400
                        // gives GenieNet400, and any other value, such as 300 or 100, gives
                        // GenieNet300.
                        generation = dataItem.DataFormatVersion == 400
                           ? FittingSoftwareGeneration.GenieNet400 
                           : FittingSoftwareGeneration.GenieNet300;
                        break;
                    case ModuleId.GenesisGenie:
                        generation = FittingSoftwareGeneration.GenieGenesis;
                        break;
                    case ModuleId.PhoenixGenie:
                        generation = FittingSoftwareGeneration.PhoenixGenie;
                        break;
                    case ModuleId.SapphireOasis:
                        generation = FittingSoftwareGeneration.SapphireOasis;
                        break;
                    case ModuleId.PhoenixOasis:
                        generation = FittingSoftwareGeneration.PhoenixOasis;
                        break;
                    case ModuleId.PhoenixEXPRESSfit:
                        generation = FittingSoftwareGeneration.PhoenixEXPRESSfit;
                        break;
                    case ModuleId.LegacyGenieMedical:
                        generation = FittingSoftwareGeneration.GenieMedical;
                        break;
                    case ModuleId.PhoenixGenieMedical:
                        generation = FittingSoftwareGeneration.PhoenixGenieMedical;
                        break;
                    case ModuleId.PhoenixLanmeRix:
                        generation = FittingSoftwareGeneration.PhoenixLanmeRix;
                        break;
                }
            }

            intermediateData.FittingSoftwareGeneration = generation;
        }

        /// <summary>
        /// Sets the session's selected instrument for the item's side from its additionalDataItem,
        /// but only if that side has none yet, so the first summary read for a side wins. Side.Both
        /// items and items without a readable summary change nothing.
        /// </summary>
        static void CreateInstrumentSummary(SessionInformation sessionInformation, IntermediateDataItem intermediateData)
        {
            InstrumentSummary instrumentSummary = NhaSelection.ToInstrumentSummary(intermediateData);
            if (instrumentSummary != null)
            {
                if (intermediateData.side == Side.Left && !sessionInformation.SessionData.SessionSummary.SelectedInstruments.HasLeft)
                {
                    sessionInformation.SessionData.SessionSummary.SelectedInstruments.Left = instrumentSummary;
                }
                if (intermediateData.side == Side.Right && !sessionInformation.SessionData.SessionSummary.SelectedInstruments.HasRight)
                {
                    sessionInformation.SessionData.SessionSummary.SelectedInstruments.Right = instrumentSummary;
                }
            }
        }

        /// <summary>
        /// Replaces the session's remote control summary whenever the item carries a readable one,
        /// so, unlike instruments, the last one read wins.
        /// </summary>
        static void CreateRemoteControlSummary(SessionInformation sessionInformation, IntermediateDataItem intermediateData)
        {
            ExternalDeviceSummary remoteControlSummary = NhaRemoteControl.ToExternalDeviceSummary(intermediateData);
            if (remoteControlSummary != null)
            {
                sessionInformation.SessionData.SessionSummary.RemoteControlSummary = remoteControlSummary;
            }
        }

        /// <summary>
        /// Audiograms replace the session's AudiogramData and skip everything else. Any other item
        /// must be a DataProviderItem, since it is cast directly. Its summaries are extracted
        /// first, then it is stored by side: Left and Right go to that side, and Both items go to
        /// the session's common set.
        /// </summary>
        public static void AddPersistentDataToSession(SessionInformation sessionInformation, IntermediateDataItem intermediateData)
        {
            AudiogramData audiogramData = intermediateData.dataItem as AudiogramData;
            if (audiogramData != null)
            {
                sessionInformation.SessionData.AudiogramData = audiogramData;
                return;
            }

            DataProviderItem dataProviderItem = (DataProviderItem)intermediateData.dataItem;

            CreateInstrumentSummary(sessionInformation, intermediateData);
            CreateRemoteControlSummary(sessionInformation, intermediateData);
            
            if (intermediateData.side == Side.Left)
            {
                sessionInformation.SessionData.SetItem(StrictSide.Left, dataProviderItem);
            }
            else if (intermediateData.side == Side.Right)
            {
                sessionInformation.SessionData.SetItem(StrictSide.Right, dataProviderItem);
            }
            else if (intermediateData.side == Side.Both)
            {
                // DataLogging and InSituRECDMeasurement items with Side.Both belong to the client
                // rather than to one session. They are appended to client-level lists, which
                // CountDataItemsForClient also counts.
                if (dataProviderItem.DataId == DataItemId.DataLogging)
                {
                    sessionInformation.ClientInformation.Details.LoggingData.Add(dataProviderItem);
                }
                else if(dataProviderItem.DataId == DataItemId.InSituRECDMeasurement)
                {
                    sessionInformation.ClientInformation.Details.RecdMeasurementData.Add(dataProviderItem);
                }
                else // both
                {
                    sessionInformation.SessionData.SetItem(dataProviderItem);
                }
            }
        }

        /// <summary>
        /// Pulls into the session every item it depends on, looking up each id from Dependencies in
        /// the client's KnownDataItems and storing it as on import. Ids not yet known are skipped,
        /// so only items imported before this call are resolved.
        /// </summary>
        public static void ConvertToOasDependencies(SessionInformation sessionInformation)
        {
            ClientInformation clientInfo = sessionInformation.ClientInformation;

            foreach (int dependency in sessionInformation.Dependencies)
            {
                if (clientInfo.Details.KnownDataItems.Keys.Contains(dependency))
                {
                    AddPersistentDataToSession(sessionInformation, clientInfo.Details.KnownDataItems[dependency]);
                }
            }
        }

        /// <summary>
        /// Counts every item of a client: the common, left and right items of each session, one per
        /// session whose audiogram has any values, and the client-level logging and RECD lists.
        /// Example: two sessions, each with 2 common items and 1 left item, one of them with an
        /// audiogram, plus 3 logging items, give 2+1+1 + 2+1 + 3 = 10.
        /// </summary>
        public static int CountDataItemsForClient(ClientInformation clientInfo)
        {
            int dataItemCounter = 0;
            foreach (var session in clientInfo.Details.Sessions.Values)
            {
                if (session.SessionData.CommonData != null)
                {
                    dataItemCounter += session.SessionData.CommonData.Count();
                }

                if (session.SessionData.Data?.Left != null)
                {
                    dataItemCounter += session.SessionData.Data.Left.Count();
                }

                if (session.SessionData.Data?.Right != null)
                {
                    dataItemCounter += session.SessionData.Data.Right.Count();
                }

                if (session.SessionData.AudiogramData?.Audiogram != null && session.SessionData.AudiogramData.Audiogram.HasAny)
                {
                    dataItemCounter++;
                }
            }

            if (clientInfo.Details.LoggingData != null)
            {
                dataItemCounter += clientInfo.Details.LoggingData.Count;
            }

            if (clientInfo.Details.RecdMeasurementData != null)
            {
                dataItemCounter += clientInfo.Details.RecdMeasurementData.Count;
            }

            return dataItemCounter;
        }

        /// <summary>
        /// Reads the client directory section from the file path and collects import errors in a
        /// list. Errors are tolerated as long as at least one client entry was read.
        /// </summary>
        public static IClientDirectorySection ReadClientDirectoryFromNoahFile(NoahFileConnectionString noahFileConnectionString, INativeFormatReader reader, ILogging logging)
        {
            IClientDirectorySection clientDirSection = null;
            IList<INoahFileImportError> errorList = new List<INoahFileImportError>();

            logging?.Info("Read NOAH file : " + noahFileConnectionString.FilePath);

            try
            {
                IUserSection userSection;
                reader.Read(noahFileConnectionString.FilePath, out clientDirSection, out userSection, errorList);
            }
            catch (FileNotFoundException)
            {
                logging?.Warn("Didn't find file : " + noahFileConnectionString.FilePath);

                // A missing file is rethrown only when the access mode has its default value. In
                // any other mode reading carries on with a null section, which is returned as null
                // when no errors were recorded.
                if (noahFileConnectionString.AccessMode == default(NoahFileAccessMode))
                {
                    throw;
                }
            }

            // This null check must run before the next one, which reads ClientDirectoryEntries and
            // would fail on a null section. Both checks report only the first error's message.
            if (errorList.Count > 0 && clientDirSection == null)
            {
                throw new NoahFileException(
                    "Import failed: " + errorList[0].ErrorMessage);
            }

            if (errorList.Count > 0 && clientDirSection.ClientDirectoryEntries.Count == 0)
            {
                throw new IOException(
                    "Import failed: " + errorList[0].ErrorMessage);
            }

            if (clientDirSection != null)
            {
                logging?.Info(
                    String.Format(CultureInfo.InvariantCulture, "{0} clients found in NOAH file ", clientDirSection.ClientDirectoryEntries.Count));
            }

            return clientDirSection;
        }
    }
}
