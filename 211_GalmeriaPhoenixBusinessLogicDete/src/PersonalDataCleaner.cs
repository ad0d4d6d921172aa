/*
 * Clears patient-related state for the given sides of a session. ClearPatientPersonalData runs in
 * a fixed order: it first resets adaptation-manager registers in the session's system
 * configuration. If a readable medium connection exists for the session, it then deletes bonds and
 * writes default spoken-notification settings. Last, under a write transaction, it copies a device
 * name onto matching detected instruments. Spoken-notification results go out through the event
 * broker, and successful settings are cached in the session's TemporaryData under a fixed key.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

/// <summary>
/// Exported as a singleton, so one instance serves every session; all per-session data comes in as
/// parameters rather than fields.
/// </summary>
[Export(typeof(IPersonalDataCleaner), IsSingleton = true)]
internal class PersonalDataCleaner : IPersonalDataCleaner, ILoggable
{
    private readonly IMediumConnectionStorage mediumConnectionStorage;
    private readonly IBondingSupport bondingSupport;
    private readonly ISpokenNotificationUtlService spokenNotificationUtlService;
    /// <summary>
    /// Event broker that receives the spoken-notification change and failure events.
    /// </summary>
    private readonly IFittingEngineEventBroker callback;

    /// <summary>
    /// May be null, because the logging import is optional.
    /// </summary>
    public ILogging Logging { get; private set; }

    [ImportingConstructor]
    public PersonalDataCleaner(IMediumConnectionStorage mediumConnectionStorage, IBondingSupport bondingSupport,
        ISpokenNotificationUtlService spokenNotificationUtlService, IFittingEngineEventBroker callback,
        [Instance(IsOptional = true)] ILogging<PersonalDataCleaner> logging = null)
    {
        this.mediumConnectionStorage = mediumConnectionStorage;
        this.bondingSupport = bondingSupport;
        this.spokenNotificationUtlService = spokenNotificationUtlService;
        this.callback = callback;
        Logging = logging;
    }

    public async Task ClearPatientPersonalData(SessionData sessionData, StrictSide[] sides)
    {
        // A null or empty side list returns before anything is changed, including the adaptation
        // reset.
        if (sides == null || !sides.Any())
        {
            return;
        }

        // Runs before the connection lookup, so registers are reset even when the session has no
        // medium connection.
        ResetAutomaticAdaptationManagerProgress(sessionData, sides);

        if (mediumConnectionStorage.TryFindMediumConnectionForRead(sessionData.SessionId, out MediumConnectionSession mediumConnection))
        {
            // Bonds are kept on a remote-assistance medium, but default spoken-notification
            // settings are still applied.
            if (!mediumConnection.IsRemoteAssistanceMedium())
            {
                DeleteBonding(sessionData, sides);
            }

            await SetDefaultValuesSpokenNotification(sides, mediumConnection, sessionData);
        }

        // Runs whether or not a read connection was found; it does its own lookup for write
        // access.
        CleanDetectedInstruments(sessionData, sides);
    }

    private void CleanDetectedInstruments(SessionData sessionData, StrictSide[] sides)
    {
        if (mediumConnectionStorage.TryFindMediumConnectionForWrite(sessionData.SessionId, out IMediumConnectionSessionTransaction connectionTransaction))
        {
            using (connectionTransaction)
            {
                // Projects each side's selection to its serial number so detected instruments can
                // be matched by serial.
                Sideable<string> currentSerialNumbers = sessionData.InstrumentSelection.Select(x => x.SerialNumber);
                foreach (var instrument in connectionTransaction.Session.DetectedInstruments)
                {
                    // Only complete instruments whose serial equals the serial selected for one of
                    // the requested sides are updated.
                    if (instrument is PhoenixCompleteInstrument completeInstrument && currentSerialNumbers.ValuesForSides(sides).Contains(completeInstrument.Serial))
                    {
                        // Every matched instrument gets the name from the first value
                        // ValuesForSides returns, so with two sides both instruments receive the
                        // same name.
                        completeInstrument.GapDeviceName = sessionData.InstrumentSelection.ValuesForSides(sides).First().GapDeviceName;
                    }
                }

                // Edits to detected instruments are persisted only through this commit, inside the
                // transaction's using block.
                connectionTransaction.Commit();
            }
        }
    }

    private void DeleteBonding(SessionData sessionData, StrictSide[] sides)
    {
        // Looks up the read connection again and returns without changes if none is found.
        if (!mediumConnectionStorage.TryFindMediumConnectionForRead(sessionData.SessionId, out MediumConnectionSession mediumConnection))
        {
            return;
        }

        // The paired-device list is updated before any individual bond is deleted.
        bondingSupport.UpdatePairedDevicesSessionList(sessionData, mediumConnection, sides);

        Sideable<InstrumentSelectionData> instrumentSelectionForSide = sessionData?.InstrumentSelection;
        foreach (var side in sides)
        {
            if (instrumentSelectionForSide?.Value(side)?.BlePairedDevices != null)
            {
                // Paired devices that map to DEVICE_IRONWOOD are kept; each other device is
                // deleted in its own call.
                foreach (var paired in instrumentSelectionForSide.Value(side).BlePairedDevices.Where(x => x.DeviceType.ToDetectConnectDeviceType() != DeviceType.DEVICE_IRONWOOD))
                {
                    // The index holds only this side's pairing slot, so each call targets exactly
                    // one side and one device.
                    var index = new Sideable<int>();
                    index.Assign(side, paired.Index);
                    bondingSupport.DeleteBonding(sessionData, mediumConnection, new[] { side }, index);
                }
            }
        }
    }

    private async Task SetDefaultValuesSpokenNotification(StrictSide[] sides, MediumConnectionSession mediumConnection, SessionData sessionData)
    {
        // One settings instance is sent to every side and also stored in TemporaryData for each
        // successful side.
        var configurationSettings = new SpokenNotificationSettingsData
        {
            NotificationLanguage = "English (US)", OffsetLevel = "Medium", IsSpokenEnabled = false
        };

        foreach (var side in sides)
        {
            if (sessionData?.InstrumentSelection?.Value(side) != null)
            {
                // A missing generation falls back to version 1.0 for the availability check.
                Version gen = sessionData.InstrumentSelection.Value(side).GetGeneration() ?? new Version(1, 0);
                if (spokenNotificationUtlService.IsSpokenNotificationAvailable(gen, side))
                {
                    // Both calls always run; only this first await uses ConfigureAwait(false), so
                    // later code may continue off the original context.
                    bool notificationLanguageChanged = await spokenNotificationUtlService.SetLanguageAsync(mediumConnection, side, "English (US)").ConfigureAwait(false);
                    bool notificationConfigurationChanged = await spokenNotificationUtlService.SetConfigurationAsync(mediumConnection, side, configurationSettings);

                    // Success requires both calls to return true; otherwise a failure event is
                    // raised and no temporary data or change events are produced.
                    if (notificationLanguageChanged && notificationConfigurationChanged)
                    {
                        SetTemporaryData(sessionData, configurationSettings, side);
                        // Reports three settings: language en-US, IsEnabled as Tonal, and the
                        // level from the settings (Medium).
                        OnSpokenNotificationSettingsChanged(sessionData.SessionId, side, "SpokenNotification.Language", "en-US");
                        OnSpokenNotificationSettingsChanged(sessionData.SessionId, side, "SpokenNotification.IsEnabled", "Tonal");
                        OnSpokenNotificationSettingsChanged(sessionData.SessionId, side, "SpokenNotification.Level", configurationSettings.OffsetLevel);
                    }
                    else
                    {
                        OnSpokenNotificationOperationFailed(sessionData.SessionId, side);
                    }
                }
            }
        }
    }

    private void ResetAutomaticAdaptationManagerProgress(SessionData sessionData, StrictSide[] sides)
    {
        foreach (StrictSide side in sides)
        {
            // Finds the unit named AdaptationManagerGlobal for this side; a side without it is
            // skipped.
            ProdRegsUnit prodRegsUnit =
                sessionData.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits.FirstOrDefault(
                    unit => unit.Name == "AdaptationManagerGlobal");
            if (prodRegsUnit != null)
            {
                StringProdRegs mode = prodRegsUnit.StringValue?.FirstOrDefault(sValue => sValue.Name == "Mode");
                // Only units in Auto mode are reset.
                if (mode != null && mode.Value == "Auto")
                {
                    DoubleProdRegs step = prodRegsUnit.DoubleValue?.FirstOrDefault(dValue => dValue.Name == "CurrentStep");
                    DoubleProdRegs startStep = prodRegsUnit.DoubleValue?.FirstOrDefault(dValue => dValue.Name == "StartStep");
                    if (step != null && startStep != null)
                    {
                        // Rewinds progress to the start, e.g. CurrentStep 4 with StartStep 1
                        // becomes 1.
                        step.Value = startStep.Value;
                    }

                    DoubleProdRegs sessionId =
                        prodRegsUnit.DoubleValue?.FirstOrDefault(sValue => sValue.Name == "SessionId");
                    if (sessionId != null)
                    {
                        // Incremented even if the step registers are missing, e.g. 7 becomes 8.
                        sessionId.Value += 1;
                    }
                }
            }
        }
    }

    private void SetTemporaryData(SessionData sessionData, SpokenNotificationSettingsData configurationSettings, StrictSide side)
    {
        // A missing container is created; otherwise any earlier entry for this side is removed
        // before the new one is stored.
        if (sessionData.TemporaryData == null)
        {
            sessionData.TemporaryData = new GenericSystemData();
        }
        else
        {
            RemoveTemporaryData(sessionData, side);
        }

        sessionData.TemporaryData.SetGeneralValue(configurationSettings, side, "SpokenNotificationSettingsTemporaryDataKey", null);
    }

    private void RemoveTemporaryData(SessionData sessionData, StrictSide side)
    {
        var temporaryData = sessionData.TemporaryData;
        if (temporaryData == null)
        {
            return;
        }

        // Uses the same fixed key as SetTemporaryData, so only this side's spoken-notification
        // entry is removed.
        temporaryData.RemoveGeneralValue(side, "SpokenNotificationSettingsTemporaryDataKey", null);
    }

    private void OnSpokenNotificationSettingsChanged(string sessionId, StrictSide side, string id, string selectedValue)
    {
        callback.SpokenNotificationSettingsChanged(sessionId, side, id, selectedValue);
    }

    private void OnSpokenNotificationOperationFailed(string sessionId, StrictSide side)
    {
        callback.SpokenNotificationOperationFailed(sessionId, side);
    }
}
