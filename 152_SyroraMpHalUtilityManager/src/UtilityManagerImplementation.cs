/*
 * Runs utility operations (indicator demos, bonding list read/delete/backup/restore, battery
 * queries, mute control) by building a named ActionActivity and running it through the workflow
 * processor for a given session and port. Inputs go into the activity's Input entries, and results
 * are read from the returned Output by fixed keys. Backup and restore work as a pair. Backup turns
 * the device output into an XML string tagged with a format version. Restore parses that string,
 * upgrades it step by step to the device's current format version through conversion activities,
 * and then runs the restore activity. Activities that a device may lack are probed first with
 * HasActivity.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.WorkflowProcessor;

namespace Syrora.MpHal.UtilityManager
{
    /// <summary>
    /// Holds no state beyond the three injected services, so concurrent calls for different ports
    /// share only those services.
    /// </summary>
    public class UtilityManagerImplementation : IUtilityManager
    {
        /// <summary>
        /// Runs every named activity and answers HasActivity probes; each public method goes
        /// through it.
        /// </summary>
        private readonly IWorkflowProcessor workflowProcessor;
        /// <summary>
        /// Used only by SetMuteStateAsync, to find the session's detected-instrument record.
        /// </summary>
        private readonly IChipService chipService;
        /// <summary>
        /// Every use goes through ?., so a null logger only turns logging off.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Stores the dependencies as given, with no null checks of its own.
        /// </summary>
        public UtilityManagerImplementation(
            IWorkflowProcessor workflowProcessor,
            IChipService chipService,
            ILogger<UtilityManagerImplementation> logger)
        {
            this.workflowProcessor = workflowProcessor;
            this.chipService = chipService;
            this.logger = logger;
        }

        /// <summary>
        /// Runs the workflow activity named StartIndicatorDemonstration, passing the indicator name
        /// under the IndicatorName input key.
        /// </summary>
        public async Task StartBeepsDemonstrationAsync(string sessionId, string port, string indicatorName)
        {
            // A using statement accepts a null resource, so this scope line also works when the
            // logger is null; the scope is tagged with the port.
            using (logger?.SetScopedContext(new LoggingScope("IUtilityManager.StartBeepsDemonstrationAsync", port)))
            {
                // These checks sit outside the try, so a null argument throws without being logged
                // by the catch below.
                if (sessionId == null) { throw new ArgumentNullException(nameof(sessionId)); }
                if (port == null) { throw new ArgumentNullException(nameof(port)); }
                if (indicatorName == null) { throw new ArgumentNullException(nameof(indicatorName)); }
            
                try
                {
                    var startIndicatorDemonstration = new ActionActivity { Name = "StartIndicatorDemonstration" };
                    startIndicatorDemonstration.Input.Add("IndicatorName", indicatorName);
                    await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, startIndicatorDemonstration).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is not TaskCanceledException)
                {
                    // The filter lets TaskCanceledException pass through unlogged; other
                    // exceptions are logged with the arguments and rethrown with throw; so the
                    // original stack trace is kept.
                    logger?.Error(string.Format(CultureInfo.InvariantCulture, "StartBeepsDemonstrationAsync failed for sessionId: {0}, port: {1}, indicatorName: {2}", sessionId, port, indicatorName), ex, "StartBeepsDemonstrationAsync");
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Stops the demonstration started above. It passes no inputs, so the workflow decides what
        /// is stopped for this session and port.
        /// </summary>
        public async Task StopBeepsDemonstrationAsync(string sessionId, string port)
        {
            using (logger?.SetScopedContext(new LoggingScope("IUtilityManager.StopBeepsDemonstrationAsync", port)))
            {
                if (sessionId == null) { throw new ArgumentNullException(nameof(sessionId)); }
                if (port == null) { throw new ArgumentNullException(nameof(port)); }

                try
                {
                    // Stopping needs no indicator name, so the activity carries no input entries.
                    var stopIndicatorDemonstration = new ActionActivity { Name = "StopIndicatorDemonstration" };
                    await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, stopIndicatorDemonstration).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is not TaskCanceledException)
                {
                    logger?.Error(string.Format(CultureInfo.InvariantCulture, "StopBeepsDemonstrationAsync failed for sessionId: {0}, port: {1}", sessionId, port), ex, "StopBeepsDemonstrationAsync");
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Same pattern as the beeps start, but it uses the StartVisualIndicatorDemonstration
        /// activity and the VisualIndicatorName input key.
        /// </summary>
        public async Task StartVisualIndicatorDemonstration(string sessionId, string port, string indicatorName)
        {
            using (logger?.SetScopedContext(new LoggingScope("IUtilityManager.StartVisualIndicatorDemonstration", port)))
            {
                if (sessionId == null) { throw new ArgumentNullException(nameof(sessionId)); }
                if (port == null) { throw new ArgumentNullException(nameof(port)); }
                if (indicatorName == null) { throw new ArgumentNullException(nameof(indicatorName)); }
            
                try
                {
                    var startIndicatorDemonstration = new ActionActivity { Name = "StartVisualIndicatorDemonstration" };
                    // The indexer sets the key, overwriting any existing entry, unlike the Add
                    // call used in the beeps variant.
                    startIndicatorDemonstration.Input["VisualIndicatorName"] = indicatorName;        
                    await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, startIndicatorDemonstration).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is not TaskCanceledException)
                {
                    logger?.Error(string.Format(CultureInfo.InvariantCulture, "StartVisualIndicatorDemonstration failed for sessionId: {0}, port: {1}, indicatorName: {2}", sessionId, port, indicatorName), ex, "StartVisualIndicatorDemonstration");
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Counterpart of StartVisualIndicatorDemonstration, with no inputs.
        /// </summary>
        public async Task StopVisualIndicatorDemonstration(string sessionId, string port)
        {
            using (logger?.SetScopedContext(new LoggingScope("IUtilityManager.StopVisualIndicatorDemonstration", port)))
            {
                if (sessionId == null) { throw new ArgumentNullException(nameof(sessionId)); }
                if (port == null) { throw new ArgumentNullException(nameof(port)); }

                try
                {
                    var stopVisualIndicatorDemonstration = new ActionActivity { Name = "StopVisualIndicatorDemonstration" };
                    await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, stopVisualIndicatorDemonstration).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is not TaskCanceledException)
                {
                    logger?.Error(string.Format(CultureInfo.InvariantCulture, "StopVisualIndicatorDemonstration failed for sessionId: {0}, port: {1}", sessionId, port), ex, "StopVisualIndicatorDemonstration");
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Reads the bonding list as three parallel string fields. It returns null rather than an
        /// empty list when the activity gives no Output, so callers must handle null.
        /// </summary>
        public async Task<BondingList> GetBondingListAsync(string sessionId, string port)
        {
            using (logger?.SetScopedContext(new LoggingScope("IUtilityManager.GetBondingListAsync", port)))
            {
                if (sessionId == null) { throw new ArgumentNullException(nameof(sessionId)); }
                if (port == null) { throw new ArgumentNullException(nameof(port)); }
            
                try
                {
                    var getBondlingLogActivity = new ActionActivity { Name = "ReadBondingList" };
                    var result = await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, getBondlingLogActivity).ConfigureAwait(false);
                    var bondingList = new BondingList();
                    // When Output is present, each of the three keys must exist with a non-null
                    // value. A missing key or null value throws, and the catch logs and rethrows
                    // it.
                    if (result.Output != null)
                    {
                        // ToString is applied whatever type the workflow stored, so the list
                        // fields carry the workflow's own text form.
                        bondingList.BondingIndexList = result.Output["BondingIndexList"].ToString();
                        bondingList.DeviceTypeList = result.Output["DeviceTypeList"].ToString();
                        bondingList.AddressList = result.Output["AddressList"].ToString();
                        return bondingList;
                    }
                    return null;
                }
                catch (Exception ex) when (ex is not TaskCanceledException)
                {
                    logger?.Error(string.Format(CultureInfo.InvariantCulture, "GetBondingListAsync failed for sessionId: {0}, port: {1}", sessionId, port), ex, "GetBondingListAsync");
                    throw;
                }
            }
        }

        /// <summary>
        /// Removes one bonding entry by index. No range check is made here, so an index outside the
        /// list is left to the workflow to reject.
        /// </summary>
        public async Task DeleteBondingAsync(string sessionId, string port, int bondingIndex)
        {
            using (logger?.SetScopedContext(new LoggingScope("IUtilityManager.DeleteBondingAsync", port)))
            {
                if (sessionId == null) { throw new ArgumentNullException(nameof(sessionId)); }
                if (port == null) { throw new ArgumentNullException(nameof(port)); }
                
                try
                {
                    var deleteBondlingLogActivity = new ActionActivity { Name = "DeleteBonding" };
                    deleteBondlingLogActivity.Input["BondingIndex"] = bondingIndex;        
                    await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, deleteBondlingLogActivity).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is not TaskCanceledException)
                {
                    logger?.Error(string.Format(CultureInfo.InvariantCulture, "DeleteBondingAsync failed for sessionId: {0}, port: {1}, bondingIndex: {2}", sessionId, port, bondingIndex), ex, "DeleteBondingAsync");
                    throw;
                }
            }
        }

        /// <summary>
        /// Produces the data that RestoreBondingListAsync later consumes.
        /// </summary>
        public async Task<BondingPreservationInformation> BackupBondingListAsync(string sessionId, string port)
        {
            using (logger?.SetScopedContext(new LoggingScope("IUtilityManager.BackupBondingListAsync", port)))
            {
                if (sessionId == null) { throw new ArgumentNullException(nameof(sessionId)); }
                if (port == null) { throw new ArgumentNullException(nameof(port)); }
            
                try
                {
                    var backupBondingListLogActivity = new ActionActivity { Name = "BackupBondingList" };
                    // HasActivity is a synchronous probe of whether the loaded workflow defines
                    // this activity for the session and port.
                    bool hasActivity = workflowProcessor.HasActivity(sessionId, port, backupBondingListLogActivity);
                    if (!hasActivity)
                    {
                        // A device without the backup activity gets all three flags false and no
                        // Data. HasData false makes RestoreBondingListAsync return false for it.
                        return new BondingPreservationInformation 
                        { 
                            IsSupported = false, 
                            HasData = false, 
                            ReadStatusOk = false 
                        };
                    }

                    var result = await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, backupBondingListLogActivity).ConfigureAwait(false);
                    // SerializeBondingData needs Output to contain FormatVersion as a boxed int;
                    // otherwise the cast there throws and is logged here.
                    return SerializeBondingData(result.Output);
                }
                catch (Exception ex) when (ex is not TaskCanceledException)
                {
                    logger?.Error(string.Format(CultureInfo.InvariantCulture, "BackupBondingListAsync failed for sessionId: {0}, port: {1}", sessionId, port), ex, "BackupBondingListAsync");
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns false when there is nothing to restore or the device lacks the restore activity.
        /// It returns true only when the device reports status 0.
        /// </summary>
        public async Task<bool> RestoreBondingListAsync(string sessionId, string port, BondingPreservationInformation preservationInformation)
        {
            using (logger?.SetScopedContext(new LoggingScope("IUtilityManager.RestoreBondingListAsync", port)))
            {
                if (sessionId == null) { throw new ArgumentNullException(nameof(sessionId)); }
                if (port == null) { throw new ArgumentNullException(nameof(port)); }
                if (preservationInformation == null) { throw new ArgumentNullException(nameof(preservationInformation)); }
                // This early exit runs before the try, so no log entry is made. A backup whose
                // format version was 0 or -1, or one from a device without backup support, ends
                // here.
                if (!preservationInformation.HasData) { return false; }
                
                try
                {
                    // Checked before any conversion, so no conversion activity runs on a device
                    // that cannot restore.
                    if (!CheckIfSupported(sessionId, port))
                    {
                        return false;
                    }

                    // Conversion must come before restore, because the restore activity receives
                    // the converted keys as they are.
                    var restoreData = await ConvertToTargetFormatVersionAsync(sessionId, port, preservationInformation).ConfigureAwait(false);
                    
                    return await PerformRestoreBondingAsync(sessionId, port, restoreData).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is not TaskCanceledException)
                {
                    logger?.Error(string.Format(CultureInfo.InvariantCulture, "RestoreBondingListAsync failed for sessionId: {0}, port: {1}", sessionId, port), ex, "RestoreBondingListAsync");
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the value of the battery_level output.
        /// </summary>
        public async Task<int> GetBatteryLevelAsync(string sessionId, string port)
        {
            using (logger?.SetScopedContext(new LoggingScope("IUtilityManager.GetBatteryLevelAsync", port)))
            {
                if (sessionId == null) { throw new ArgumentNullException(nameof(sessionId)); }
                if (port == null) { throw new ArgumentNullException(nameof(port)); }
            
                try
                {
                    var getBatteryLevelActivity = new ActionActivity { Name = "GetBatteryLevel" };
                    var result = await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, getBatteryLevelActivity).ConfigureAwait(false);
                    // An unboxing cast: the stored value must be a boxed int exactly, and a long
                    // or a string throws InvalidCastException.
                    return (int)result.Output["battery_level"];
                }
                catch (Exception ex) when (ex is not TaskCanceledException)
                {
                    logger?.Error(string.Format(CultureInfo.InvariantCulture, "GetBatteryLevel failed for sessionId: {0}, port: {1}", sessionId,port), ex, "GetBatteryLevelAsync");
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Builds the result from two output keys. Both must be boxed ints, for the same unboxing
        /// reason as in GetBatteryLevelAsync.
        /// </summary>
        public async Task<BatteryLifspan> GetBatteryLifespanAsync(string sessionId, string port)
        {
            using (logger?.SetScopedContext(new LoggingScope("IUtilityManager.GetBatteryLifespanAsync", port)))
            {
                if (sessionId == null) { throw new ArgumentNullException(nameof(sessionId)); }
                if (port == null) { throw new ArgumentNullException(nameof(port)); }
            
                try
                { 
                    var getBatteryLifespanActivity = new ActionActivity { Name = "GetBatteryLifespan" };    
                    var result = await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, getBatteryLifespanActivity).ConfigureAwait(false);
                    var batteryLifeSpan = new BatteryLifspan 
                    { 
                        Lifespan = (int)result.Output["battery_lifespan"],
                        LifespanThreshold = (int)result.Output["battery_lifespan_threshold1"]
                    };
                    return batteryLifeSpan;
                }
                catch (Exception ex) when (ex is not TaskCanceledException)
                {
                    logger?.Error(string.Format(CultureInfo.InvariantCulture, "GetBatteryLifespan failed for sessionId: {0}, port: {1}", sessionId,port), ex, "GetBatteryLifespanAsync");
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Returns the device status string, or "OK" when the workflow has no reset activity.
        /// </summary>
        public async Task<string> ResetBatteryLifespanAsync(string sessionId, string port)
        {
            using (logger?.SetScopedContext(new LoggingScope("IUtilityManager.ResetBatteryLifespanAsync", port)))
            {
                if (sessionId == null) { throw new ArgumentNullException(nameof(sessionId)); }
                if (port == null) { throw new ArgumentNullException(nameof(port)); }
            
                try
                {
                    var resetBatteryLifespanActivity = new ActionActivity { Name = "ResetBatteryLifespan" };

                    // if this version of the HAR file doesn't support battery reset, then we can just return "OK"
                    if (!workflowProcessor.HasActivity(sessionId, port, resetBatteryLifespanActivity))
                    {
                        return "OK";
                    }

                    var result = await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, resetBatteryLifespanActivity).ConfigureAwait(false);
                    // The cast passes a null value through as null, and throws if the value is not
                    // a string.
                    return (string)result.Output["UDAStatus"];
                }
                catch (Exception ex) when (ex is not TaskCanceledException)
                {
                    logger?.Error(string.Format(CultureInfo.InvariantCulture, "ResetBatteryLifespan failed for sessionId: {0}, port: {1}", sessionId,port), ex, "ResetBatteryLifespanAsync");
                    throw;
                }
            }
        }

        /// <summary>
        /// Unlike the methods above, this has no null checks. Its catch logs every exception,
        /// cancellation included, under a generic message.
        /// </summary>
        public async Task SetMuteStateAsync(string sessionId, string port, bool mute)
        {
            using (logger?.SetScopedContext(new LoggingScope("IUtilityManager.SetMuteStateAsync", port)))
            {
                // MuteHI expects Mute or Unmute, a different vocabulary from the tinnitus
                // activity's Muted or NotMuted.
                string muteState = mute ? "Mute" : "Unmute";
                try
                {
                    logger?.Debug("called from client", caller: "SetMuteStateAsync");
                    var muteHIActivity = new ActionActivity { Name = "MuteHI" };
                    muteHIActivity.Input.Add("State", muteState);
                    await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, muteHIActivity).ConfigureAwait(false);
                
                    // store the mute state
                    SessionData session = chipService.GetSessionData(sessionId);
                    // The device command has already run when this lookup happens. An
                    // ArgumentException for an undetected port therefore leaves the recorded flag
                    // unchanged after the instrument was told to change state.
                    if (!session.DetectedInstruments.TryGetValue(port, out InstrumentDetails instrumentDetails))
                    {
                        throw new ArgumentException("No instrument detected on port "+port, nameof(port));
                    }
                    // Only this mute state is recorded on the instrument details. The tinnitus
                    // mute state is not stored, and IsTinnitusMutedAsync reads it back from the
                    // device instead.
                    instrumentDetails.IsInstrumentMuted = mute;
                }
                catch (Exception ex)
                {
                    logger?.Error("Failed", ex, "SetMuteStateAsync");
                    throw;
                }

            }
        }


        /// <summary>
        /// Sends Muted or NotMuted under the mute_state key. Nothing is stored locally, and there
        /// are no argument checks.
        /// </summary>
        public async Task SetTinnitusMuteStateAsync(string sessionId, string port, bool mute)
        {
            using (logger?.SetScopedContext(new LoggingScope("IUtilityManager.SetTinnitusMuteStateAsync", port)))
            {
                string muteState = mute ? "Muted" : "NotMuted";
                try
                {
                    logger?.Debug("called from client", caller: "SetTinnitusMuteStateAsync");
                    var setTinnitusMuteStateActivity = new ActionActivity { Name = "SetTinnitusMuteState" };
                    setTinnitusMuteStateActivity.Input.Add("mute_state", muteState);
                    await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, setTinnitusMuteStateActivity).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger?.Error("Failed", ex, "SetTinnitusMuteStateAsync");
                    throw;
                }

            }
        }

        /// <summary>
        /// Reads the tinnitus mute state back from the device each time it is called.
        /// </summary>
        public async Task<bool> IsTinnitusMutedAsync(string sessionId, string port)
        {
            using (logger?.SetScopedContext(new LoggingScope("IUtilityManager.IsTinnitusMutedAsync", port)))
            {
                try
                {
                    logger?.Debug("called from client", caller: "IsTinnitusMutedAsync");
                    var getTinnitusMuteStateActivity = new ActionActivity { Name = "GetTinnitusMuteState" };
                    var result = await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, getTinnitusMuteStateActivity).ConfigureAwait(false);
                    // Case-insensitive match on "Muted": "muted" gives true and "NotMuted" gives
                    // false. A missing or null mute value throws.
                    return result.Output["mute"].ToString().Equals("Muted", StringComparison.OrdinalIgnoreCase);
                }
                catch (Exception ex)
                {
                    logger?.Error("Failed", ex, "IsTinnitusMutedAsync");
                    throw;
                }

            }
        }

        #region Private methods
        /// <summary>
        /// Probes for the same activity name that PerformRestoreBondingAsync later runs. When it is
        /// absent, the method logs a warning and reports unsupported.
        /// </summary>
        private bool CheckIfSupported(string sessionId, string port)
        {
            var restoreActivity = new ActionActivity { Name = "RestoreBondingList" };
            bool hasActivity = workflowProcessor.HasActivity(sessionId, port, restoreActivity);
            if (!hasActivity)
            {
                logger?.Warn(string.Format(CultureInfo.InvariantCulture, "RestoreBondingListAsync failed for sessionId: {0}, port: {1}. Restore action is not available.", sessionId, port), "CheckIfSupported");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Steps the data up one version at a time. For example, with a backup at version 2 and a
        /// device reporting 4, it runs ConvertBondingDataVer2To3 and then
        /// ConvertBondingDataVer3To4. When the stored version is equal to or above the target, the
        /// loop runs zero times and the data goes to restore unchanged.
        /// </summary>
        private async Task<IDictionary<string, object>> ConvertToTargetFormatVersionAsync(string sessionId, string port, BondingPreservationInformation preservationInformation)
        {
            // After deserializing, every value is a string except FormatVersion, which is the int
            // from the preservation information.
            IDictionary<string, object> restoreData = DeserializeBondingData(preservationInformation);

            var getFormatVersionActivity = new ActionActivity { Name = "GetBondingListFormatVersion" };
            var result = await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, getFormatVersionActivity).ConfigureAwait(false);
            // An unboxing cast, so the device must report FormatVersion as a boxed int.
            int targetFormatVersion = (int)result.Output["FormatVersion"];

            for (int i = preservationInformation.FormatVersion; i < targetFormatVersion; i++)
            {
                var convertActivity = new ActionActivity { Name = $"ConvertBondingDataVer{i}To{i + 1}" };
                foreach (var item in restoreData)
                {
                    // Each current key is passed with an old_ prefix, FormatVersion included,
                    // because the conversion activities read the previous version's data under
                    // prefixed names.
                    convertActivity.Input["old_" + item.Key] = item.Value;
                }
                var conversionResult = await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, convertActivity).ConfigureAwait(false);
                // The output replaces the data wholesale. Any key a conversion step does not
                // return is gone for later steps and for the restore.
                restoreData = conversionResult.Output;
            }

            return restoreData;
        }

        /// <summary>
        /// Copies the data into the restore activity under its own key names, with no prefix, and
        /// maps the returned Status code to a result.
        /// </summary>
        private async Task<bool> PerformRestoreBondingAsync(string sessionId, string port, IDictionary<string, object> restoreData)
        {
            var restoreBondingListActivity = new ActionActivity { Name = "RestoreBondingList" };
            foreach (var item in restoreData)
            {
                restoreBondingListActivity.Input[item.Key] = item.Value;
            }
            var result = await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, restoreBondingListActivity).ConfigureAwait(false);

            // Status 0 means success. Status 1 and 2 are known failures that return false with a
            // warning. Any other value throws, and RestoreBondingListAsync's catch logs and
            // rethrows it.
            int status = (int)result.Output["Status"];
            switch (status)
            {
                case 0:
                    // The lambda overload leaves message formatting to the logger.
                    logger?.Debug(()=>FormattableString.Invariant($"RestoreBondingListAsync succeeded for sessionId: {sessionId}, port: {port}"), caller: "PerformRestoreBondingAsync");
                    return true;
                case 1:
                    logger?.Warn(string.Format(CultureInfo.InvariantCulture, "RestoreBondingListAsync failed for sessionId: {0}, port: {1}. Input FormatVersion not as expected.", sessionId, port), "PerformRestoreBondingAsync");
                    return false;
                case 2:
                    logger?.Warn(string.Format(CultureInfo.InvariantCulture, "RestoreBondingListAsync failed for sessionId: {0}, port: {1}. Action not able to shut down BLE operation", sessionId, port), "PerformRestoreBondingAsync");
                    return false;
                default:
                    throw new InvalidOperationException("Unknown status received from HI");
            }
        }

        /// <summary>
        /// Writes each output entry as an item element with id and value attributes under an items
        /// root. Values are converted to text with the invariant culture, so their original types
        /// are not kept. FormatVersion is written as an item and also copied into its own property.
        /// </summary>
        private static BondingPreservationInformation SerializeBondingData(IDictionary<string, object> bondingData)
        {
            var xElement = new XElement("items",
                from item in bondingData
                select new XElement("item",
                    new XAttribute("id", item.Key),
                    new XAttribute("value", Convert.ToString(item.Value, CultureInfo.InvariantCulture))));
            // Flags derived from this value: -1 gives ReadStatusOk false and HasData false; 0
            // gives ReadStatusOk true and HasData false; 3 gives both true, so only a positive
            // version can be restored.
            int formatVersion = (int)bondingData["FormatVersion"];
            var preservationInformation = new BondingPreservationInformation
            {
                ReadStatusOk = formatVersion != -1,    
                IsSupported = true,
                HasData = formatVersion > 0,
                FormatVersion = formatVersion,
                Data = xElement.ToString()
            };

            return preservationInformation;
        }
        
        /// <summary>
        /// Reverses SerializeBondingData. Every value comes back as a string, so the workflow sees
        /// "5" where the device may have returned the int 5.
        /// </summary>
        private static IDictionary<string, object> DeserializeBondingData(BondingPreservationInformation preservationInformation)
        {
            // ToDictionary throws on a null key, from an item without an id, and on a repeated id.
            // A missing value attribute yields a null value.
            var dictionary = XElement.Parse(preservationInformation.Data)
                 .Descendants("item")
                 .ToDictionary(x => x.Attribute("id")?.Value,
                 x => (object)x.Attribute("value")?.Value);
            // Replaces the string FormatVersion parsed from the XML with the int property, so the
            // conversion and restore activities receive an int for this key.
            dictionary["FormatVersion"] = preservationInformation.FormatVersion;
            return dictionary;
        }
        #endregion
    }
}
