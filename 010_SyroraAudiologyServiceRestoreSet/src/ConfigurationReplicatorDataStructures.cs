using System;
using System.Collections.Generic;

namespace Syrora.AudiologyService.RestoreSettingsService;

public partial class ConfigurationReplicator
{
    /// <summary>
    /// Describes a register group that was renamed in a later generation. Unit, names and values
    /// are read from the old generation and written through Mapping into the new one. One shared
    /// Mapping holds the unit, name and value renames together.
    /// </summary>
    private struct OutdatedProdRegsData
    {
        // Filled with the mapping for the two hearing aids used to force the replication to use AudibleIndicators instead.
        private static OutdatedProdRegsData AudibleIndicators { get; } = new() // audible indicator was only used with such gens
        {
            Unit = "Indicator",
            ProdRegNames = new List<string>
                    { "IndicatorLevel", "IndicatorFrequency", "BatteryFinalWarningBeep", "BatteryPreWarningBeep", "ProgramChangeBeep", "StartupBeep", "IncomingCallBeep", "IncomingCallBeepLandLine", "IncomingCallBeepVoIP",
                      "VolumeControlClick", "VolumeControlLimit", "PreferredVolumeControl", "FlightModeNotification", "ErrorModeNotification", "Mute", "TinnitusVolumeControlClick", "TinnitusVolumeControlLimit", "TinnitusPreferredVolumeControl",
                      "ShutdownBeep", "AnswerCallControl", "RejectOrEndCallControl" },
            Mapping = new Dictionary<string, string>
                    { { "Enable", "enable_tonal" }, { "Disable", "disable_tonal" }, { "Indicator", "IndicatorSEUS" }, { "Low", "low" }, { "Medium", "medium" }, { "High", "high" } },
            VersionRemoved = new Version(7, 2)
        };

        /// <summary>
        /// A list of all the outdated prod regs that needs to be migrated in cases there are differences in the units or the names of the prod regs
        /// </summary>
        public static IReadOnlyList<OutdatedProdRegsData> ProdRegs { get; } = new List<OutdatedProdRegsData>
        {
            AudibleIndicators,
        };

        /// <summary>
        /// The Unit name connected to the outdated prod regs
        /// </summary>
        public string Unit { get; private set; }

        /// <summary>
        /// A list of prod regs names from the unit above. Is used for identifying what to look for and migrate
        /// </summary>
        public IReadOnlyList<string> ProdRegNames { get; private set; }

        /// <summary>
        /// A mapping from the source product register value to the new value
        /// </summary>
        public Dictionary<string, string> Mapping { get; private set; }

        /// <summary>
        /// The version that these outdated prodregs got removed from the UPM and PFT - Inclusive the version written
        /// </summary>
        public Version VersionRemoved { get; private set; }
    }
}
