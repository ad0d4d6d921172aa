/*
 * Defines the string names of the supported medium configurations, plus a list that holds all of
 * them.
 */
namespace Syrora.MpHal.MediumService.Common
{
    public static class MediumConfigurationNames
    {
        /// <summary>
        /// Most constants use nameof, so the string equals the identifier; for example,
        /// ExpressLink3 holds "ExpressLink3". Renaming such an identifier therefore changes its
        /// stored value.
        /// </summary>
        public const string RemoteAssistance = nameof(RemoteAssistance);
        public const string ExpressLink = nameof(ExpressLink);
        public const string ExpressLink3 = nameof(ExpressLink3);
        public const string Hipro = nameof(Hipro);
        public const string Hipro2 = nameof(Hipro2);
        public const string HiproUSB = nameof(HiproUSB);
        public const string Hipro2Emulator = nameof(Hipro2Emulator);
        public const string NoahLinkWireless = nameof(NoahLinkWireless);
        public const string NoahLinkWirelessEmulator = nameof(NoahLinkWirelessEmulator);
        /// <summary>
        /// From here the Android and iOS constants, and MediumAgentController below, are written
        /// out as literals, so their strings drop the identifier's suffix; for example,
        /// MediumAgentController holds "MediumAgent".
        /// </summary>
        public const string AndroidBleEmulatorMedium = "AndroidBleEmulator";
        public const string AndroidMedium = "Android";
        public const string iOSBleEmulatorMedium = "iOSBleEmulator";
        public const string iOSMedium = "iOS";

        public const string JLink = nameof(JLink);
        public const string JLinkEmulator = nameof(JLinkEmulator);

        public const string TelririaProgrammer = nameof(TelririaProgrammer);

        public const string MediumAgentController = "MediumAgent";

        /// <summary>
        /// Builds a new 17-element array on every call, so a caller that changes it does not affect
        /// other callers; a new constant appears here only once it is added to this list.
        /// </summary>
        public static string[] All
            => new[]
            {
                RemoteAssistance,
                ExpressLink,
                ExpressLink3,
                Hipro,
                Hipro2,
                HiproUSB,
                Hipro2Emulator,
                NoahLinkWireless,
                NoahLinkWirelessEmulator,
                AndroidBleEmulatorMedium,
                AndroidMedium,
                iOSBleEmulatorMedium,
                iOSMedium,
                JLink,
                JLinkEmulator,
                TelririaProgrammer,
                MediumAgentController
            };
    }
}
