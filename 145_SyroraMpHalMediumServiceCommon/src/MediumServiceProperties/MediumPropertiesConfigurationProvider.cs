/*
 * Maps a medium name string to its property table, with one method for detection and one for
 * normal use. Both methods use an exact, case-sensitive switch over the same set of names. Related
 * names share a table, and emulator names usually get a copy whose ProgrammingMediumType is the
 * emulator name. Any name not listed, including null, causes an InvalidOperationException. Each
 * call returns a newly built collection from the configuration classes.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Common.MediumServiceProperties
{
    public class MediumPropertiesConfigurationProvider : IMediumPropertiesConfigurationProvider
    {
        /// <summary>
        /// Choose this method while a medium is being detected. For ExpressLink, ExpressLink3 and
        /// the Hipro family its tables have lower speeds, and for the Hipro family also smaller
        /// packet sizes, than ResolveMediumProperties.
        /// </summary>
        public IReadOnlyCollection<MediumProperty> ResolveDetectionMediumProperties(string mediumName)
        {
            switch (mediumName)
            {
                case "ExpressLink":
                    {
                        return ExpressLinkMediumPropertiesConfiguration.DetectionMediumProperties;
                    }
                case "ExpressLink3":
                    {
                        return ExpressLink3MediumPropertiesConfiguration.DetectionMediumProperties;
                    }
                // These three names share one unchanged table, so ProgrammingMediumType reads
                // "Hipro" for each of them.
                case "Hipro":
                case "Hipro2":
                case "HiproUSB":
                    {
                        return HiproMediumPropertiesConfiguration.DetectionMediumProperties;
                    }
                // The emulator gets the Hipro detection table with ProgrammingMediumType set to
                // "Hipro2Emulator".
                case "Hipro2Emulator":
                    {
                        return HiproMediumPropertiesConfiguration.GetDetectionMediumProperties(mediumName);
                    }
                // JLink has only one table, so detection and normal use return the same content
                // here.
                case "JLink":
                    {
                        return JLinkMediumPropertiesConfiguration.MediumProperties;
                    }
                case "JLinkEmulator":
                    {
                        return JLinkMediumPropertiesConfiguration.GetMediumProperties(mediumName);
                    }
                // The same NoahLinkWireless table serves both methods; its DetectionTimeout is
                // 20000.
                case "NoahLinkWireless":
                    {
                        return NoahlinkWirelessMediumPropertiesConfiguration.GetMediumProperties;
                    }
                // Four names share one BLE configuration, which receives the name itself so it can
                // tell them apart.
                case "MediumAgent":
                case "RemoteAssistance":
                case "iOS":
                case "Android":
                    {
                        return BleMediumPropertiesConfiguration.GetDetectionMediumProperties(mediumName);
                    }
                // TelririaProgrammer is the one other medium besides ExpressLink, ExpressLink3 and
                // the Hipro family that has separate detection and normal-use getters.
                case "TelririaProgrammer":
                    {
                        return TelririaProgrammerMediumPropertiesConfiguration.GetDetectionMediumProperties;
                    }
                // Emulated BLE media pass their own name through, just as the other emulator cases
                // do.
                case "iOSBleEmulator":
                case "AndroidBleEmulator":
                case "NoahLinkWirelessEmulator":
                    {
                        return EmulatorBleMediumPropertiesConfiguration.GetDetectionMediumProperties(mediumName);
                    }
            }

            // Reached only when no case matched. Cases return directly, so there is no
            // fall-through to this line.
            throw new InvalidOperationException(
                $"Could not resolve detection MediumProperties for {mediumName}. Unknown medium.");
        }

        /// <summary>
        /// Handles the same set of names as ResolveDetectionMediumProperties but returns the
        /// normal-use tables. A medium added to one switch has to be added to the other as well, or
        /// that method will throw for it.
        /// </summary>
        public IReadOnlyCollection<MediumProperty> ResolveMediumProperties(string mediumName)
        {
            switch (mediumName)
            {
                case "ExpressLink":
                    {
                        return ExpressLinkMediumPropertiesConfiguration.MediumProperties;
                    }
                case "ExpressLink3":
                    {
                        return ExpressLink3MediumPropertiesConfiguration.MediumProperties;
                    }
                case "Hipro":
                case "Hipro2":
                case "HiproUSB":
                    {
                        return HiproMediumPropertiesConfiguration.MediumProperties;
                    }
                case "Hipro2Emulator":
                    {
                        // Normal-use Hipro table, with speed 400000 and 1500-byte packets, renamed
                        // to "Hipro2Emulator".
                        return HiproMediumPropertiesConfiguration.GetMediumProperties(mediumName);
                    }
                case "JLink":
                    {
                        return JLinkMediumPropertiesConfiguration.MediumProperties;
                    }
                case "JLinkEmulator":
                    {
                        return JLinkMediumPropertiesConfiguration.GetMediumProperties(mediumName);
                    }
                case "NoahLinkWireless":
                    {
                        return NoahlinkWirelessMediumPropertiesConfiguration.GetMediumProperties;
                    }
                // Uses GetMediumProperties here, whereas detection uses
                // GetDetectionMediumProperties.
                case "TelririaProgrammer":
                    {
                        return TelririaProgrammerMediumPropertiesConfiguration.GetMediumProperties;
                    }
                // Same name grouping as in detection, with the name passed through to the BLE
                // configuration.
                case "MediumAgent":
                case "RemoteAssistance":
                case "iOS":
                case "Android":
                    {
                        return BleMediumPropertiesConfiguration.GetMediumProperties(mediumName);
                    }
                case "iOSBleEmulator":
                case "AndroidBleEmulator":
                case "NoahLinkWirelessEmulator":
                    {
                        return EmulatorBleMediumPropertiesConfiguration.GetMediumProperties(mediumName);
                    }
            }

            throw new InvalidOperationException(
                $"Could not resolve detection MediumProperties for {mediumName}. Unknown medium.");
        }
    }
}
