/*
 * Names GATT service identifiers as strings and groups them into lists for discovery, the full
 * service set, UTL and the fitting subset. DeviceInformation exists in a short and a full form,
 * and GetDeviceInformationIdentifier chooses between them the same way the device information
 * characteristic helpers do: the short form for the exact string "iOS" and the full form for
 * anything else, null included.
 */
namespace Syrora.MpHal.MediumService
{
    using System.Collections.Generic;

    public static class GattServices
    {
        public const string DeviceInformation = "180A";
        public const string DeviceInformationFull = "0000180A-0000-1000-8000-00805F9B34FB";
        public const string AppleMfiHearingAid = "7D74F4BD-C74A-4431-862C-CCE884371592";
        public const string GalmeriaFitting = "14293049-77D7-4244-AE6A-D3873E4A3184";
        public const string GalmeriaBonding = "0A23AE62-C4C2-43D1-87B1-E8C83839A063";
        public const string Utl = "BA50125D-0806-42AB-8BF1-22E0B954A8FA";
        public const string DetectInfo = "4F6CF751-176C-4DE1-A25E-D218F1901CCF";
        public const string GalmeriaHiService = "56772EAF-2153-4F74-ACF3-4368D99FBF5A";
        public const string AshaService = "0000FDF0-0000-1000-8000-00805F9B34FB";
        public const string CoordinatedSetIdentificationService = "00001846-0000-1000-8000-00805F9B34FB";

        public static string GetDeviceInformationIdentifier(string programmingMediumType)
        {
            if (programmingMediumType != "iOS")
            {
                return DeviceInformationFull;
            }

            return DeviceInformation;
        }

        /// <summary>
        /// Contains only AppleMfiHearingAid.
        /// </summary>
        public static IReadOnlyList<string> DiscoveryValues { get; } = new[]
        {
            AppleMfiHearingAid
        };

        /// <summary>
        /// Seven entries that use the short DeviceInformation form; AshaService,
        /// CoordinatedSetIdentificationService and DeviceInformationFull are not in any list here,
        /// so code iterating these lists never sees them.
        /// </summary>
        public static IReadOnlyList<string> AllServices { get; } = new[]
        {
            DeviceInformation,
            AppleMfiHearingAid,
            GalmeriaFitting,
            GalmeriaBonding,
            Utl,
            DetectInfo,
            GalmeriaHiService
        };

        public static IReadOnlyList<string> UtlServices { get; } = new[]
        {
            Utl
        };

        /// <summary>
        /// Subset of AllServices without Utl, DetectInfo and GalmeriaHiService.
        /// </summary>
        public static IReadOnlyList<string> GalmeriaFittingServices { get; } = new[]
        {
            DeviceInformation,
            AppleMfiHearingAid,
            GalmeriaFitting,
            GalmeriaBonding
        };
    }
}
