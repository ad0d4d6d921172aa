/*
 * Turns upgrade statuses, upgrade errors and detection results into displayable message items.
 * Errors and detection codes are first mapped to a StatusType, and the StatusType selects a
 * StatusDataKeys entry. GetStatusMessage fills any {0} in the header key with the side and
 * resolves header and body keys through the string resolver. It returns a UIDataItem whose
 * description is the joined body text. The tables are built per instance and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade
{

    [Export(typeof(IStatusMessagesBuilder), IsSingleton = false)]
    internal class StatusMessagesBuilder : IStatusMessagesBuilder
    {
        /// <summary>
        /// Keys shared by several table entries; the ones containing {0} are header templates that
        /// GetStatusMessage fills with the side.
        /// </summary>
        private const string BondingListErrorKey = "BondingList_Error";
        private const string Error2HdrKey = "Error2.{0}.Hdr";
        private const string CloudErrorKey = "Cloud_Error";
        private const string Error9HdrKey = "Error9.{0}.Hdr";
        private const string ProgrammingDeviceConnErrorKey = "PDconnection_Error";

        /// <summary>
        /// Maps each StatusType to its unprefixed keys, which StatusDataKeys prefixes. A header
        /// with {0}, such as Error4.{0}.Hdr, expects a side: for a side whose text is Left it
        /// becomes String.FirmwareUpgrade.Error4.Left.Hdr, and without a side the braces stay in
        /// the key. ProgrammingDeviceUnsupported has an empty header and so gives a message with no
        /// label. CommunicatingWithServer has no body keys and so gives an empty description.
        /// </summary>
        private readonly Dictionary<StatusType, StatusDataKeys> statuses = new Dictionary<StatusType, StatusDataKeys>
        {
            { StatusType.BackupBondingListError,    new StatusDataKeys(BondingListErrorKey,      "Error17.Hdr", "Error17.Txt")},
            { StatusType.BackupBondingListErrorRechargeable,    new StatusDataKeys(BondingListErrorKey,      "Error17.Hdr", "Error17.Txt", "Error17.Rechargeable.Txt")},
            { StatusType.CannotRestoreHiSettings, new StatusDataKeys("Hi.Warning",              "ReturnToFactorySettingsWarning.Header", "ReturnToFactorySettingsWarning")},
            { StatusType.CommunicatingWithServer, new StatusDataKeys(string.Empty, "Error8.Hdr")},
            { StatusType.InstrumentMismatch, new StatusDataKeys("HI_Error",                     "Error4.{0}.Hdr", "Error4.Txt")},
            { StatusType.InstrumentNotUpdatedBatteryLow, new StatusDataKeys("Battery_Warning",  Error2HdrKey, "Error6.1.Txt", "Error6.2.Txt", "Error6.3.Txt")},
            { StatusType.InstrumentNotUpdatedCannotConnInstr, new StatusDataKeys("HIconnection_Error", Error2HdrKey, "Error5.1.Txt", "Error5.2.Txt", "Error5.3.Txt", "Error5.4.Txt", "Error5.5.Txt", "Error5.6.Txt")},
            { StatusType.InstrumentNotUpdatedPrgMedium, new StatusDataKeys(ProgrammingDeviceConnErrorKey, Error2HdrKey, "Error2.Txt")},
            { StatusType.InstrumentNotUpdatedRechargeableBatteryLow, new StatusDataKeys("Battery_Warning",  Error2HdrKey, "Error6.1.Txt", "Error6.4.Txt", "Error6.3.Txt")},
            { StatusType.InstrumentNotUpdatedRechargeableBatteryLowSuggestion, new StatusDataKeys("Battery_Warning",  Error2HdrKey, "BatteryTooLowForUpdate", "ChargeAndReconnect")},
            { StatusType.InstrumentNotUpdatedUnknownError, new StatusDataKeys("Failed",                Error2HdrKey, "Error7.Txt")},
            { StatusType.NoInternetConnection, new StatusDataKeys(CloudErrorKey,                 Error9HdrKey, "Error16.Txt")},
            { StatusType.ProgrammingDeviceUnavailable, new StatusDataKeys(ProgrammingDeviceConnErrorKey,    "Error1.Hdr", "Error1.Txt")},
            { StatusType.ProgrammingDeviceUnsupported, new StatusDataKeys("Medium.NotSupported",      string.Empty, "Medium.NotSupported.Line1", "Medium.NotSupported.Line2")},
            { StatusType.RestoreBondingListError, new StatusDataKeys(BondingListErrorKey,             "Error18.{0}.Hdr", "Error18.Txt")},
            { StatusType.RestoreBondingListStatus, new StatusDataKeys(BondingListErrorKey,            "Error19.{0}.Hdr", "Error19.Txt")},
            { StatusType.UnableToGetFirmwareWebService400, new StatusDataKeys(CloudErrorKey,                 Error9HdrKey, "Error10.1.Txt", "Error10.2.Txt")},
            { StatusType.UnableToGetFirmwareWebService400NoIcon, new StatusDataKeys(string.Empty, Error9HdrKey, "Error10.1.Txt", "Error10.2.Txt") },
            { StatusType.UnableToGetFirmwareWebService500, new StatusDataKeys(CloudErrorKey,                 Error9HdrKey, "Error10.1.Txt", "Error11.Txt")},
            { StatusType.UnableToGetFirmwareWebServiceDown, new StatusDataKeys(CloudErrorKey,                 Error9HdrKey, "Error9.Txt")},
            { StatusType.UnableToGetNewFirmware, new StatusDataKeys(CloudErrorKey,                 Error9HdrKey, "Error14.1.Txt", "Error14.2.Txt")},
            { StatusType.UnrecognizedDevice, new StatusDataKeys(CloudErrorKey,                 Error9HdrKey, "Error13.Txt")},
            { StatusType.UnrecognizedDevice404, new StatusDataKeys(CloudErrorKey,                 Error9HdrKey, "Error12.1.Txt", "Error12.2.Txt")},
            { StatusType.UpdateSucceeded,           new StatusDataKeys("Ok",                           "{0}HiDone", "Succeeded")},
            { StatusType.InstrumentDetectedOnWrongSide,           new StatusDataKeys("Medium.NotSupported",                           string.Empty, "Instrument.DetectedOnWrongSide.Line1")},
            { StatusType.TelririaProgrammerUnavailable,    new StatusDataKeys(ProgrammingDeviceConnErrorKey,    "Error1.Hdr", "Error20.Txt", "Error21.2.Txt")},
            { StatusType.TelririaProgrammerCannotConnInstr, new StatusDataKeys("HIconnection_Error", Error2HdrKey, "Error21.1.Txt", "Error21.2.Txt") },
        };

        /// <summary>
        /// An UpgradeError with no entry here takes the unknown error's status in
        /// CreateStatusMessage.
        /// </summary>
        private readonly Dictionary<UpgradeError, StatusType> upgradeErrorToStatusType =
            new Dictionary<UpgradeError, StatusType>
            {
                {UpgradeError.InstrumentNotUpdatedUnknownError, StatusType.InstrumentNotUpdatedUnknownError},
                {UpgradeError.InstrumentNotUpdatedPrgMedium, StatusType.InstrumentNotUpdatedPrgMedium},
                {UpgradeError.InstrumentMismatch, StatusType.InstrumentMismatch},
                {UpgradeError.InstrumentNotUpdatedCannotConnInstr, StatusType.InstrumentNotUpdatedCannotConnInstr},
                {UpgradeError.InstrumentNotUpdatedBatteryLow, StatusType.InstrumentNotUpdatedBatteryLow},
                {UpgradeError.UnableToGetFirmwareWebService400, StatusType.UnableToGetFirmwareWebService400},
                {UpgradeError.UnableToGetFirmwareWebService500, StatusType.UnableToGetFirmwareWebService500},
                {UpgradeError.UnableToGetNewFirmware, StatusType.UnableToGetNewFirmware},
                {UpgradeError.UnableToGetFirmwareWebServiceDown, StatusType.UnableToGetFirmwareWebServiceDown},
                {UpgradeError.NoInternetConnection, StatusType.NoInternetConnection},
                {UpgradeError.UnrecognizedDevice404, StatusType.UnrecognizedDevice404},
                {UpgradeError.InstrumentNotUpdatedRechargeableBatteryLow, StatusType.InstrumentNotUpdatedRechargeableBatteryLow},
                { UpgradeError.InstrumentNotUpdateRechargeableBatteryLowSuggestion, StatusType.InstrumentNotUpdatedRechargeableBatteryLowSuggestion },
            };

        /// <summary>
        /// The two no-internet codes map to different statuses: NotRecognizedNoInternet shows the
        /// unable-to-get-firmware text while NotRecognizedNoInternetConnection shows the
        /// no-internet text.
        /// </summary>
        private readonly Dictionary<DetectionResultCode, StatusType> detectionResultToStatusType =
            new Dictionary<DetectionResultCode, StatusType>
            {
                {DetectionResultCode.NotRecognized400, StatusType.UnableToGetFirmwareWebService400},
                {DetectionResultCode.NotRecognized500, StatusType.UnableToGetFirmwareWebService500},
                {DetectionResultCode.NotRecognized404, StatusType.UnrecognizedDevice404},
                {DetectionResultCode.NotRecognizedNoInternet, StatusType.UnableToGetNewFirmware},
                {DetectionResultCode.NotRecognizedServiceDown, StatusType.UnableToGetFirmwareWebServiceDown},
                {DetectionResultCode.NotRecognizedNoInternetConnection, StatusType.NoInternetConnection},
                {DetectionResultCode.NotRecognizedOther, StatusType.UnrecognizedDevice},
            };

        /// <summary>
        /// The string resolver is fetched on its first use in GetStatusMessage; the event
        /// aggregator below is not unwrapped here but passed as the lazy wrapper to each
        /// UIDataItem.
        /// </summary>
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<IEventAggregator> eventAggregator;

        [ImportingConstructor]
        public StatusMessagesBuilder(Lazy<IPhoenixStringResolver> stringResolver, Lazy<IEventAggregator> eventAggregator)
        {
            this.stringResolver = stringResolver;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// No side is available here, so templated headers keep their {0}; the bonding-list backup
        /// prompt uses this overload with Error17.Hdr, which has no placeholder.
        /// </summary>
        public IUIDataItem CreateStatusMessage(StatusType statusType)
        {
            return GetStatusMessage(statusType);
        }

        public IUIDataItem CreateStatusMessage(StatusType statusType, StrictSide side)
        {
            return GetStatusMessage(statusType, side);
        }

        public IUIDataItem CreateStatusMessage(UpgradeError upgradeError, StrictSide side)
        {
            // The fallback is read from the table's own unknown-error entry, so it follows that
            // entry; today any unlisted error shows InstrumentNotUpdatedUnknownError with the
            // Failed icon, the Error2 header for the side and the Error7 body.
            StatusType statusType = upgradeErrorToStatusType.TryGetValue(upgradeError, out var known) ? known : upgradeErrorToStatusType[UpgradeError.InstrumentNotUpdatedUnknownError];
            return GetStatusMessage(statusType, side);
        }

        public IUIDataItem CreateStatusMessage(DetectionResultCode detectionCode, StrictSide side)
        {
            // Success has no message, so callers get null and must check for it before displaying
            // anything.
            if (detectionCode == DetectionResultCode.Success)
            {
                return null;
            }

            // A code other than Success that is missing from the table throws KeyNotFoundException
            // here.
            StatusType statusType = detectionResultToStatusType[detectionCode];
            return GetStatusMessage(statusType, side);
        }


        private UIDataItem GetStatusMessage(StatusType statusType, StrictSide? side = null)
        {
            // A StatusType without an entry in statuses throws KeyNotFoundException.
            StatusDataKeys data = statuses[statusType];
            // The side is substituted with string.Format into the prefixed header key; headers
            // without {0} pass through unchanged and an empty header stays empty.
            string headerTextKey = side != null ? string.Format(data.HeaderTextKey, side.Value) : data.HeaderTextKey;
            // A deferred sequence: the body keys are resolved only when string.Join enumerates
            // them below.
            IEnumerable<string> bodyStrings = FindStrings(data.BodyTextKeys);

            // When the entry has no header the label is null rather than a lookup of an empty key;
            // body lines are joined with Environment.NewLine, so three keys give three lines and
            // none gives an empty string.
            return new UIDataItem(eventAggregator)
            {
                Label = string.IsNullOrEmpty(headerTextKey) ? null : stringResolver.Value.GetString(headerTextKey),
                GraphicKey = data.IconKey,
                Description = string.Join(Environment.NewLine, bodyStrings)
            };
        }

        /// <summary>
        /// Resolves each key in order; an empty key becomes an empty line without calling the
        /// resolver.
        /// </summary>
        private IEnumerable<string> FindStrings(string[] textKeys)
        {
            return textKeys.Select(x =>
                string.IsNullOrEmpty(x) 
                ? string.Empty
                : stringResolver.Value.GetString(x));
        }
    }
}
