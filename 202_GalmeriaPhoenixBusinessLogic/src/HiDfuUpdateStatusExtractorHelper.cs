using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

namespace Galmeria.Phoenix.BusinessLogic
{
    public static class HiDfuUpdateStatusExtractorHelper
    {
        /// <summary>
        /// PrimaryUpdated is kept here with the failed states, so for all three the outcome depends
        /// on ActiveUpdate rather than on the status text.
        /// </summary>
        private static readonly string[] updateFailedStatuses = new[] { "UpdatingPrimaryFailed", "UpdatingMaintenanceFailed", "PrimaryUpdated" };

        /// <summary>
        /// Unlike the overload below, an empty status counts as in progress here, and missing keys
        /// throw.
        /// </summary>
        public static bool IsInstrumentInFirmwareUpdateProcess(IReadOnlyDictionary<string, object> additionalDetectInformation) => GetStatus(additionalDetectInformation).UpdateStatus != "None";

        public static bool IsInstrumentInFirmwareUpdateProcess(FirmwareUpgradeStatus status)
        {
            if (status == null)
            {
                return false;
            }

            return !string.IsNullOrEmpty(status.UpdateStatus) && status.UpdateStatus != "None";
        }

        /// <summary>
        /// For the listed statuses the ActiveUpdate flag decides; any other status counts as an
        /// update when it is not empty and not "None".
        /// </summary>
        public static bool IsInstrumentBeingUpdated(FirmwareUpgradeStatus status)
        {
            if (status == null)
            {
                return false;
            }

            return updateFailedStatuses.Contains(status.UpdateStatus) ? status.ActiveUpdate : IsInstrumentInFirmwareUpdateProcess(status);
        }

        /// <summary>
        /// Needs both keys, a boxed string and a boxed bool. Either missing throws
        /// InvalidOperationException.
        /// </summary>
        public static FirmwareUpgradeStatus GetStatus(IReadOnlyDictionary<string, object> data)
        {
            try
            {
                return new FirmwareUpgradeStatus
                {
                    UpdateStatus = (string)data["AppState.DFU.UpdateStatus"],
                    ActiveUpdate = (bool)data["AppState.DFU.ActiveUpdate"]
                };
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Contract not fulfilled, UpdateStatus or ActiveUpdate not found in expected place inside AppState.", ex.InnerException);
            }
        }

        public static Guid GetToken(IReadOnlyDictionary<string, object> data)
        {
            try
            {
                return SanitizeToken((string)data["AppState.DFU.UpdateToken"]);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Contract not fulfilled, UpdateToken not found in expected place inside AppState", ex.InnerException);
            }
        }

        /// <summary>
        /// the token we need to use for the HcpUpgrade from DFU is of the following type:
        /// "h6f123f9d712346f087063180845e9593": the 16 bytes the device layer wrote from the
        /// token's ToByteArray(), so the token is the Guid those bytes give back, 9d3f126f-2371-f046-8706-3180845e9593.
        /// "h6f123f9d712346f087063180845e9593'sss" gives the same token.
        /// </summary>
        /// <param name="weirdLookingToken"></param>
        /// <returns></returns>
        private static Guid SanitizeToken(string weirdLookingToken)
        {
            // Strips leading 'h' and quote marks, then drops everything from the next quote mark
            // on, leaving 32 hex characters.
            var hex = weirdLookingToken.TrimStart('h', '\'').Split('\'')[0];
            // Each pair of hex characters becomes one byte, and the 16 bytes go to the Guid byte
            // constructor. That constructor reads the first three groups in little-endian order,
            // so the text form is not the hex string with dashes added. A hex string of any length
            // other than 32 throws.
            return new Guid(Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray());
        }
    }
}
