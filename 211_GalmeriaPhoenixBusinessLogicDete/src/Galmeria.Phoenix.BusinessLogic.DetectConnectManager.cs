/*
 * Supports detecting and connecting hearing instruments. It maps the instruments detected on a
 * medium connection onto left and right sides, and it decides whether a PIN code is required. It
 * also chooses a fitting level on a copy of an instrument's HIPC configuration, works out which
 * side an instrument belongs to, and copies firmware and demo data into the session's selection
 * data. ValidateSettingsHelper reads and writes named string values in each side's general
 * prod-reg units and checks user programs for an active tinnitus signal generator. The rest of the
 * code lists the usage logging event names with versions and defines the three event types behind
 * those names.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
// using Syrora.AudiologyService.Contracts;
// using Syrora.MpConfig.Contracts;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.ActionQueueInterface;
// using Galmeria.Phoenix.BusinessLogic.AutoFitEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.DetectConnectEngineInterface;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManagerInterface;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
// using Galmeria.Phoenix.BusinessLogic.EventBrokerInterface;
// using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacadeInterface;
// using Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.PersonalizationEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.ProgramEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.ReprescribeEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.SelectionEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.SessionStorageInterface;
// using Galmeria.Phoenix.BusinessLogic.SettingsValidationEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.TrimmerEngineInterface;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Config.Contracts;
// using Galmeria.Phoenix.Core;
// using Galmeria.Phoenix.CoreContracts;
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using InstrumentConnectionState = Galmeria.Phoenix.BusinessLogic.InstrumentConnectionState;
using ProgramId = Galmeria.Phoenix.BusinessLogic.ProgramId;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    public static class Utils
    {
        /// <summary>
        /// Returns an empty Sideable when the session or its detected list is null. Entries that
        /// are not PhoenixCompleteInstrument, or whose port maps to no side, are skipped. The rest
        /// are passed to Assign in list order, so two instruments on the same side are both
        /// assigned and the later one is assigned last.
        /// </summary>
        public static Sideable<PhoenixCompleteInstrument> GetDetectedInstruments(this MediumConnectionSession mediumConnection)
        {
            Sideable<PhoenixCompleteInstrument> result = new Sideable<PhoenixCompleteInstrument>();
            if (mediumConnection?.DetectedInstruments == null)
            {
                return result;
            }

            foreach (var instrument in mediumConnection.DetectedInstruments)
            {
                if (instrument is not PhoenixCompleteInstrument phoenixCompleteInstrument)
                {
                    continue;
                }

                StrictSide? side = TryConvert(mediumConnection, instrument.Port);
                if (side == null)
                {
                    continue;
                }

                result.Assign(side.Value, phoenixCompleteInstrument);
            }

            return result;
        }

        /// <summary>
        /// Resolves a port string to a side in two stages: first the literal ports "0" and "1",
        /// then a match against each side's recorded communication port. It returns null when
        /// neither stage matches.
        /// </summary>
        [SuppressMessage("csharpsquid", "S4275",
            Justification =
                "there is no problem exposing the property because it checks if the port is equal to zero or one before exposing it, which would only return one if the port is 0x or 1x")]
        private static StrictSide? TryConvert(MediumConnectionSession mediumConnection, string port)
        {
            switch (port)
            {
                // Literal port numbers are decided before the connection state is looked at, so
                // "0" is Left and "1" is Right whatever CommunicationPort holds.
                case "0":
                    return StrictSide.Left;
                case "1":
                    return StrictSide.Right;
            }

            // Sides are tried in the order StrictSides yields them, so if two sides share a port,
            // the first side wins.
            foreach (StrictSide s in mediumConnection.ConnectionState.StrictSides())
            {
                InstrumentConnectionState currentDevice = mediumConnection.ConnectionState.Value(s);
                if (port.Equals(currentDevice.CommunicationPort))
                {
                    return s;
                }
            }

            return null;
        }

        /// <summary>
        /// Concatenates each int in full decimal with the invariant culture, so {0, 0, 4, 2}
        /// becomes "0042", and then applies the string rules below. A null sequence gives an empty
        /// string, and an empty sequence gives "", which fails parsing.
        /// </summary>
        public static string DecideRequiredPinCode(IEnumerable<int> pinCodeValues, DateTime pinExpiryDate)
        {
            if (pinCodeValues == null)
            {
                return string.Empty;
            }

            return DecideRequiredPinCode(
                pinCodeValues.Aggregate(string.Empty,
                    (current, pinChar) => current + pinChar.ToString(CultureInfo.InvariantCulture)), pinExpiryDate);
        }

        /// <summary>
        /// Returns the PIN unchanged only if it parses as an int, is nonzero, and the expiry date
        /// (date part only) is today or later. Otherwise it returns an empty string. For example,
        /// "0042" expiring today returns "0042". "0000", a non-numeric string, one too large for
        /// int such as "9999999999", or an expiry of yesterday all return "".
        /// </summary>
        public static string DecideRequiredPinCode(string pinCode, DateTime pinExpiryDate)
        {
            string retVal = string.Empty;
            if (int.TryParse(pinCode, out var pinCodeAsInt))
            {
                bool verifyPinCode = pinCodeAsInt != 0;
                bool validPinExpiryDate = pinExpiryDate.Date >= DateTime.Today;

                if (verifyPinCode && validPinExpiryDate)
                {
                    retVal = pinCode;
                }
            }

            return retVal;
        }
        
        /// <summary>
        /// Uses HiPc from the instrument and evaluates the fitting level. 
        /// </summary>
        /// <param name="instrument">Instrument to evaluate the fitting level from</param>
        /// <param name="availableFittingLevels">List of possible Fitting Levels</param>
        /// <param name="currentRemovableSpeaker">The name of removable receiver used in the detected fitting</param>
        /// <param name="preferCurrentRemovableSpeaker">Prioritizes the current removable speaker over the receiver recorded from the instrument</param>
        public static HipcConfiguration ToHipcConfigurationWithEvaluatedFittingLevel(PhoenixCompleteInstrument instrument, string[] availableFittingLevels, string currentRemovableSpeaker, bool preferCurrentRemovableSpeaker = false)
        {
            // With no instrument or no configuration, a new empty HipcConfiguration is returned
            // and no fitting level is set.
            HipcConfiguration incomingHipcConfiguration = instrument?.HipcConfiguration;
            // All later SetProperty calls act on the object returned by Copy(), not on the
            // instrument's own HipcConfiguration reference.
            HipcConfiguration returnHipcConfiguration = incomingHipcConfiguration == null ? new HipcConfiguration() : incomingHipcConfiguration.Copy();

            if (incomingHipcConfiguration != null)
            {
                // The fitting level counts as unset when it is empty or holds either placeholder
                // value. Only then is a default chosen, unless preferCurrentRemovableSpeaker is
                // set.
                var setDefaultFittingLevel =
                    string.IsNullOrEmpty(returnHipcConfiguration.FittingLevel()) ||
                    returnHipcConfiguration.FittingLevel() == "HIPC.Unknown" ||
                    returnHipcConfiguration.FittingLevel() == "HIPC.FittingLevel.Undefined";

                // The removable speaker takes priority only if it is non-empty and appears in
                // availableFittingLevels. availableFittingLevels must be non-null whenever this
                // point is reached with a speaker given or the level unset, because Contains is
                // called on it.
                if (!string.IsNullOrEmpty(currentRemovableSpeaker) &&
                    availableFittingLevels.Contains(currentRemovableSpeaker) && 
                    (setDefaultFittingLevel || preferCurrentRemovableSpeaker))
                {
                    returnHipcConfiguration.SetProperty(new StringProperty("HIPC.FittingLevel",
                        currentRemovableSpeaker));
                }
                else if (setDefaultFittingLevel)
                {
                    // Builds the candidate from the smart speaker module's level. For example,
                    // "Level100" gives "HIPC.FittingLevel.Level100". With no module data the key
                    // ends in a bare dot and will normally not be listed.
                    var defaultFittingLevel =
                        $"HIPC.FittingLevel.{instrument.SmartSpeakerModuleData?.FittingLevel}";
                    // A candidate not in the list is replaced by Level85, even though Level85 may
                    // itself be missing from the list.
                    var fittingLevel = availableFittingLevels.Contains(defaultFittingLevel)
                        ? defaultFittingLevel
                        : "HIPC.FittingLevel.Level85";
                    // If Level85 is also missing, the first available level is used. For example,
                    // for ["HIPC.FittingLevel.Level60"] with a module at Level100, Level60 is
                    // used. An empty list leaves null as the value that is set.
                    var defaultFittingLevelFromHearingInstrument =
                        availableFittingLevels.FirstOrDefault(e => e == fittingLevel) ??
                        availableFittingLevels.FirstOrDefault();
                    returnHipcConfiguration.SetProperty(new StringProperty("HIPC.FittingLevel",
                        defaultFittingLevelFromHearingInstrument));
                }
            }

            return returnHipcConfiguration;
        }

        public static string ToDisplayString(this SideDecision decision)
        {
            return $"(Aborted: {decision.IsAborted}, Source: {decision.Source})";
        }

        /// <summary>
        /// True when either side's decision is aborted. A null decision or null SideDecisions gives
        /// false.
        /// </summary>
        public static bool IsAborted(ConflictDecision decision)
        {
            return decision?.SideDecisions != null && (decision.SideDecisions.Left.IsAborted || decision.SideDecisions.Right.IsAborted);
        }

        /// <summary>
        /// Tries three sources in order: the physical side in the HIPC configuration, then the
        /// smart speaker module's side (only when it is attached and working), then the
        /// FittedOnSide value. The "== true" comparison treats missing module data as not attached.
        /// </summary>
        public static StrictSide? InstrumentToSide(this PhoenixCompleteInstrument instrument)
        {
            StrictSide? physicalSide = instrument.HipcConfiguration.TryGetPhysicalSide();
            if (physicalSide == null && instrument.SmartSpeakerModuleData?.State.IsSmartSpeakerAttachedAndWorking() == true)
            {
                physicalSide = instrument.SmartSpeakerModuleData.PhysicalSide;
            }

            return physicalSide ?? GetFittedOnSide(instrument);
        }

        /// <summary>
        /// Casts the stored numeric FittedOnSide to the enum. Only Left and Right map to a side,
        /// and any other value, like a null instrument, gives null.
        /// </summary>
        public static StrictSide? GetFittedOnSide(PhoenixCompleteInstrument instrument)
        {
            StrictSide? side = null;
            if (instrument == null)
            {
                return null;
            }
            switch ((FittedOnSide)instrument.FittedOnSide)
            {
                case FittedOnSide.Left:
                    side = StrictSide.Left;
                    break;
                case FittedOnSide.Right:
                    side = StrictSide.Right;
                    break;
            }

            return side;
        }

        /// <summary>
        /// Matches the instrument's serial against the session's left selection before the right,
        /// so a serial present on both sides resolves to Left.
        /// </summary>
        public static StrictSide? GetFittedOnSideFromSession(this PhoenixCompleteInstrument instrument, Sideable<InstrumentSelectionData> instrumentSelection)
        {
            if (instrument == null)
            {
                return null;
            }

            if (instrumentSelection?.Left?.SerialNumber == instrument.Serial)
            {
                return StrictSide.Left;
            }

            if (instrumentSelection?.Right?.SerialNumber == instrument.Serial)
            {
                return StrictSide.Right;
            }

            return null;
        }

        /// <summary>
        /// Overwrites the session entry's serial and version fields with the detected instrument's
        /// values. Neither argument may be null, since both are dereferenced without checks.
        /// </summary>
        public static void CopyFirmwareSettings(InstrumentSelectionData sessionInstrument, PhoenixCompleteInstrument detectedInstrument)
        {
            sessionInstrument.SerialNumber = detectedInstrument.Serial;
            sessionInstrument.FirmwareVersion = detectedInstrument.FinalImageVersion;
            sessionInstrument.PrimaryAppVersion = detectedInstrument.PrimaryAppFirmwareVersion;
            sessionInstrument.MaintenanceAppVersion = detectedInstrument.MaintenanceAppFirmwareVersion;
            sessionInstrument.SoftwareRevision = detectedInstrument.SoftwareRevisionString;
            sessionInstrument.BrandedProductModelVersion = detectedInstrument.BrandedProductModelVersion;
            sessionInstrument.SupportsWirelessUpgrade = detectedInstrument.SupportsWirelessUpgrade;
        }

        /// <summary>
        /// Overwrites the three demo-flex fields of the session entry with the detected
        /// instrument's values, with the same non-null requirement.
        /// </summary>
        public static void CopyDemoFlexSettings(InstrumentSelectionData sessionInstrument,
            PhoenixCompleteInstrument detectedInstrument)
        {
            sessionInstrument.IsDemoFlexInstrument = detectedInstrument.IsDemoFlexInstrument;
            sessionInstrument.DemoFlexPossibleInternalModels = detectedInstrument.DemoFlexPossibleInternalModels;
            sessionInstrument.DemoFlexCounter = detectedInstrument.DemoFlexCounter;
        }

        /// <summary>
        /// Exactly these three error codes are treated as loss of the medium. Every other code
        /// returns false.
        /// </summary>
        public static bool IsMediumDisconnected(this CommunicationErrorCode code)
        {
            return code is
                CommunicationErrorCode.CommunicationTerminated or
                CommunicationErrorCode.UnknownCannotContactServer or
                CommunicationErrorCode.MpMustBeRestartedCannotContactServer;
        }
    }
}

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    internal static class ValidateSettingsHelper
    {
        /// <summary>
        /// Maps indices 0 to 3 to the first four user programs. Only the values are read here, and
        /// Lazy builds the dictionary once, on first use.
        /// </summary>
        private static readonly Lazy<Dictionary<int, ProgramId>> UserPrograms = new(() => new()
        {
            { 0, ProgramId.Program1 },
            { 1, ProgramId.Program2 },
            { 2, ProgramId.Program3 },
            { 3, ProgramId.Program4 }
        });

        internal static bool HasSinglePushButton(this HipcConfiguration instrumentId)
        {
            return instrumentId.PushButton() == "HIPC.PushButton.Single";
        }

        internal static bool HasSinglePushButtonOnly(this HipcConfiguration instrumentId)
        {
            return instrumentId.PushButton() == "HIPC.PushButton.Single" && instrumentId.ControlWheel() == "HIPC.ControlWheel.None";
        }

        /// <summary>
        /// Returns true at the first user program whose TinnitusSound unit has SignalGeneratorOn
        /// set to "On". Programs outside Program1 to Program4 are ignored. A program with no
        /// matching prod regs, unit or value is skipped rather than failing. The selection and prod
        /// regs for the side must exist.
        /// </summary>
        internal static bool IsTinnitusOnInAnyProgram(SessionData sessionData, StrictSide side)
        {
            // This query is deferred, so it is evaluated while the loop below runs.
            var enabledPrograms = sessionData.InstrumentSelection.Value(side).Programs.ProgramSetups
                .Where(programSetup => UserPrograms.Value.Values.Contains(programSetup.ProgramId))
                .Select(ps => ps.ProgramId);

            ProgramProdRegs[] prodRegs = sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits;
            
            foreach (var programId in enabledPrograms)
            {
                //Retrieve the ProgramProdRegs with the corresponding ProgramId
                ProgramProdRegs programProdRegs = prodRegs.FirstOrDefault(pu => pu.ProgramId == programId);
                //Check if the ProgramProdRegs have tinnitus on
                ProdRegsUnit tinnitusForProgramProdRegs = programProdRegs?.ProgramUnits.FirstOrDefault(pu => pu.Name == "TinnitusSound");
                StringProdRegs signalGeneratorOn = tinnitusForProgramProdRegs?.StringValue.FirstOrDefault(sv => sv.Name == "SignalGeneratorOn");

                // The comparison is case-sensitive, and a null value does not match.
                if (signalGeneratorOn is { Value: "On" })
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the same unit and name for both sides independently. Either side can be null when
        /// its unit or value is absent.
        /// </summary>
        internal static Sideable<string> GetGeneralStringProdRegs(this SessionData sessionData, string unitName, string name)
        {
            return new Sideable<string>
            {
                Left = GetGeneralStringProdRegs(sessionData, StrictSide.Left, unitName, name),
                Right = GetGeneralStringProdRegs(sessionData, StrictSide.Right, unitName, name)
            };
        }

        /// <summary>
        /// Returns null when no general unit has the given name or the unit has no value with that
        /// name. The first match by name is used if names repeat.
        /// </summary>
        internal static string GetGeneralStringProdRegs(this SessionData sessionData, StrictSide side, string unitName, string name)
        {
            ProdRegsUnit generalUnit = sessionData.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits
                .FirstOrDefault(prodRegsUnit => prodRegsUnit.Name == unitName);
            if (generalUnit == null)
            {
                return null;
            }

            StringProdRegs stringValue = generalUnit.StringValue.FirstOrDefault(v => v.Name == name);

            return stringValue?.Value;
        }

        /// <summary>
        /// Applies the write to every side that StrictSides yields. The non-short-circuit |= makes
        /// sure each side is attempted even after one reports a change, and the result is true if
        /// any side changed.
        /// </summary>
        internal static bool SetGeneralStringProdRegs(this SessionData sessionData, string unitName, string name, string value)
        {
            var result = false;
            foreach (var side in sessionData.HISystemConfiguration.HIProdRegs.StrictSides())
            {
                result |= SetGeneralStringProdRegs(sessionData, side, unitName, name, value);
            }

            return result;
        }

        /// <summary>
        /// Returns false without writing when the unit or value is missing or the value is already
        /// equal. Only a real change assigns and returns true, so callers can use the result to
        /// detect modification.
        /// </summary>
        internal static bool SetGeneralStringProdRegs(this SessionData sessionData, StrictSide side, string unitName, string name, string value)
        {
            ProdRegsUnit generalUnit = sessionData.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits
                .FirstOrDefault(prodRegsUnit => prodRegsUnit.Name == unitName);
            StringProdRegs stringValue = generalUnit?.StringValue.FirstOrDefault(v => v.Name == name);

            if (stringValue == null)
            {
                return false;
            }

            if (stringValue.Value == value)
            {
                return false;
            }

            stringValue.Value = value;
            return true;
        }
    }

    /// <summary>
    /// Each name is paired with the version its event class reports. Version(1, 0) and Version(1,
    /// 0, 0, 0) are not equal as Version values, so each entry should use the same form as the
    /// matching EventVersion when either is changed.
    /// </summary>
    [Export(typeof(IListKnownGodzillaEvents))]
    public class GodzillaEventListProvider : IListKnownGodzillaEvents
    {
        public IEnumerable<(string, Version)> GetWhitelistedEvents()
        {
            yield return ("Galmeria.Phoenix.UsageLogging.DemoUsersCountChangedEvent", new Version(1, 0, 0, 0));

            yield return ("Galmeria.Phoenix.BusinessLogic.DetectConnectManager.UsageLogging.FittingDataChecksumMismatchEvent", new Version(1, 0));
            yield return ("Galmeria.Phoenix.BusinessLogic.DetectConnectManager.UsageLogging.SmartSpeakerModuleErrorReceivedEvent", new Version(1, 0, 0, 0));

            yield return ("Galmeria.Phoenix.BusinessLogic.DetectConnectManager.UsageLogging.SoundEqualizerSettingsEvent", new Version(1, 0));
        }
    }
}

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.UsageLogging
{
    /// <summary>
    /// Stores both strings exactly as passed, null included. The event version is fixed at 1.0,
    /// matching the provider entry above.
    /// </summary>
    [DataDictionary(Service = "Godzilla", Type = "Event", DataSensitivity = Sensitivity.Confidential)]
    [AutoListedUsageLoggingEvent]
    internal sealed class FittingDataChecksumMismatchEvent : UsageLoggingEventBase
    {
        [DataDictionary(ValidFrom = "20.2")]
        public string FromInstrument { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string FromSession { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new(1, 0);

        public FittingDataChecksumMismatchEvent(string fromInstrument, string fromSession)
        {
            FromInstrument = fromInstrument;
            FromSession = fromSession;
        }
    }

    [DataDictionary(Service = "Godzilla", Type = "Event", DataSensitivity = Sensitivity.Confidential, Purpose = "Logs whenever connection of detected HI to FS is blocked because of faulty or missing SSM state")]
    [AutoListedUsageLoggingEvent]
    internal sealed class SmartSpeakerModuleErrorReceivedEvent : UsageLoggingEventBase
    {
        [DataDictionary(Description = "State of Smart Speaker Module", ValidFrom = "24.1")]
        public SmartSpeakerState ReceiverState { get; }

        [DataDictionary(ValidFrom = "24.1")]
        public string FromSession { get; }

        [DataDictionary(ValidFrom = "24.1", Description = "Event version")]
        public override Version EventVersion => new(1, 0, 0, 0);

        public SmartSpeakerModuleErrorReceivedEvent(SmartSpeakerState receiverState, string fromSession)
        {
            ReceiverState = receiverState;
            FromSession = fromSession;
        }
    }

    /// <summary>
    /// Unlike the other events, SessionId has a public setter and can be changed after
    /// construction. The settings are held by reference as passed.
    /// </summary>
    [DataDictionary(Service = "Godzilla", Type = "Event", DataSensitivity = Sensitivity.Confidential)]
    [AutoListedUsageLoggingEvent]
    internal sealed class SoundEqualizerSettingsEvent : UsageLoggingEventBase
    {
        [DataDictionary(ValidFrom = "23.2", Description = "Event version")]
        public override Version EventVersion => new(1, 0);

        [DataDictionary(ValidFrom = "23.2")]
        public string SessionId { get; set; }

        [DataDictionary(ValidFrom = "23.2")]
        public Sideable<SoundEqualizerData[]> SoundEqualizerSettings { get; }

        public SoundEqualizerSettingsEvent(string sessionId, Sideable<SoundEqualizerData[]> soundEqualizerSettings)
        {
            SessionId = sessionId;
            SoundEqualizerSettings = soundEqualizerSettings;
        }
    }
}
