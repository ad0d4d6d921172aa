/*
 * Decodes an identify response, a map from field names to integers, into boot, firmware,
 * programming-protocol, battery and application states, and answers readiness questions about the
 * instrument. The boot state comes from the chip family, the firmware version and the top two bits
 * of FwState0. The other states come from a parser chosen by firmware version and boot state, and
 * FwState1 feeds only the application state. The Settled properties form a chain: firmware, then
 * protocol, then application or battery, and each is false until the one before it is settled. The
 * Check methods return true when the condition holds or its option flag is not set; otherwise they
 * return false or throw NinjagoException with the ToString dump in the message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Syrora.MpHal.Ninjago.Logical
{
    public class InstrumentState : IInstrumentState
    {
        private InstrumentBootState bootState;
        private InstrumentFirmwareState firmwareState;
        private InstrumentProgrammingProtocolState protocolState;
        private InstrumentBatteryState batteryState;
        private InstrumentApplicationState applicationState;
        private ProgrammingProtocolVersions programmingProtocolVersion;

        /// <summary>
        /// Shared placeholder for an empty identify response; CheckInstrumentFound recognizes it by
        /// reference.
        /// </summary>
        internal static IInstrumentState None { get; } = new InstrumentState();
        /// <summary>
        /// For any other chip family value the boot state is Unknown. 9 is also the default when
        /// ChipFamily is absent.
        /// </summary>
        private const int AuroraChipFamily = 9;
        private const int AuroraCosmicDspChipFamily = 15;

        /// <summary>
        /// Missing keys fall back to -1, except ChipFamily, which defaults to AuroraChipFamily.
        /// </summary>
        public InstrumentState(IDictionary<string, int> state)
        {
            int chipFamily = GetIntValue(state, "ChipFamily", AuroraChipFamily);
            int fwVersion = GetIntValue(state, "FwVersion", -1);
            byte firmwareState = GetByteValue(state, "FwState0", -1);
            byte eswState = GetByteValue(state, "FwState1", -1);
            // Pif2FwVersion takes precedence. FittingProtocolVersion is read only when
            // Pif2FwVersion is absent, and the version stays -1 if both are missing.
            int fittingProtocolVersion = GetIntValue(state, "Pif2FwVersion", -1);
            if (fittingProtocolVersion == -1)
            {
                fittingProtocolVersion = GetIntValue(state, "FittingProtocolVersion");
            }

            Initialize(chipFamily, fwVersion, firmwareState, eswState, fittingProtocolVersion, new InstrumentStateParserFactory());
        }

        internal InstrumentState(
            int chipFamily,
            int firmwareVersion,
            byte firmwareState,
            byte eswState,
            int pif2FwVersion,
            IInstrumentStateParserFactory instrumentStateParserFactory)
        {
            Initialize(chipFamily, firmwareVersion, firmwareState, eswState, pif2FwVersion, instrumentStateParserFactory);
        }

        /// <summary>
        /// With bootState None, IsKnown and IsFirmwareReady return false and every Settled property
        /// returns true, even though firmwareState is NormalBoot.
        /// </summary>
        private InstrumentState()
        {
            bootState = InstrumentBootState.None;
            firmwareState = InstrumentFirmwareState.NormalBoot;
            protocolState = InstrumentProgrammingProtocolState.Unknown;
            applicationState = InstrumentApplicationState.NotReady;
            batteryState = InstrumentBatteryState.Unknown;
            programmingProtocolVersion = ProgrammingProtocolVersions.Unknown;
        }

        internal static IInstrumentState Create(IDictionary<string, int> state)
        {
            // Any entry at all, even keys this class never reads, builds a decoded state instead
            // of returning None.
            if (state.Any())
            {
                return new InstrumentState(state);
            }

            return None;
        }

        public bool IsFirmwareReady()
        {
            // Ram and Nvram boots need both the matching firmware state and a Ready protocol. A
            // Rom boot is ready in programming mode whatever the protocol state is. Unknown and
            // None are never ready.
            switch (bootState)
            {
            case InstrumentBootState.Ram:
                return firmwareState == InstrumentFirmwareState.RamNormalBoot
                    && protocolState == InstrumentProgrammingProtocolState.Ready;
            case InstrumentBootState.Nvram:
                return firmwareState == InstrumentFirmwareState.NormalBoot
                    && protocolState == InstrumentProgrammingProtocolState.Ready;
            case InstrumentBootState.Rom:
                return firmwareState == InstrumentFirmwareState.ProgrammingMode;
            default:
                return false;
            }
        }

        public bool IsKnown()
        {
            // A value outside the declared members throws instead of returning false.
            switch (bootState)
            {
            case InstrumentBootState.Rom:
            case InstrumentBootState.Ram:
            case InstrumentBootState.Nvram:
                return true;
            case InstrumentBootState.Unknown:
            case InstrumentBootState.None:
                return false;
            default:
                throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "The {0} is out of range", nameof(bootState)));
            }
        }

        public bool IsApplicationReady()
        {
            return applicationState == InstrumentApplicationState.Ready;
        }

        public bool IsBatteryLevelOk()
        {
            // Battery state counts only once the protocol is Ready; before that, this is false
            // whatever batteryState holds.
            return protocolState == InstrumentProgrammingProtocolState.Ready
                && batteryState == InstrumentBatteryState.Ok;
        }

        public bool IsInProgrammingMode()
        {
            return firmwareState == InstrumentFirmwareState.ProgrammingMode;
        }

        public bool IsInRamBootMode()
        {
            // Also requires the protocol to be Ready and the battery Ok, through IsBatteryLevelOk.
            return firmwareState == InstrumentFirmwareState.RamNormalBoot && IsBatteryLevelOk();
        }

        /// <summary>
        /// The application's security check stopped it from booting: its image may be compromised.
        /// </summary>
        public bool IsSecurityCheckFailed()
        {
            return applicationState == InstrumentApplicationState.SecurityCheckFails;
        }

        public bool IsFirmwareStateSettled
        {
            get
            {
                // For Rom, NotReady and RamBoot count as still changing, while NvramError and
                // ProgrammingMode are final. For Ram and Nvram, only NotReady is unsettled. A
                // firmware state not listed for its boot state throws InvalidDataException, for
                // example NormalBoot under Rom.
                switch (bootState)
                {
                case InstrumentBootState.Rom:
                    switch (firmwareState)
                    {
                    case InstrumentFirmwareState.NotReady:
                    case InstrumentFirmwareState.RamBoot:
                        return false;
                    case InstrumentFirmwareState.NvramError:
                    case InstrumentFirmwareState.ProgrammingMode:
                        return true;
                    default:
                        throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "The {0} is out of range.", nameof(firmwareState)));
                    }
                case InstrumentBootState.Ram:
                case InstrumentBootState.Nvram:
                    switch (firmwareState)
                    {
                    case InstrumentFirmwareState.NotReady:
                        return false;
                    case InstrumentFirmwareState.RamNormalBoot:
                    case InstrumentFirmwareState.NormalBoot:
                    case InstrumentFirmwareState.DebugBoot:
                    case InstrumentFirmwareState.BatteryTooLowToBoot:
                        return true;
                    default:
                        throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "The {0} is out of range.", nameof(firmwareState)));
                    }
                case InstrumentBootState.Unknown:
                case InstrumentBootState.None:
                    return true;
                default:
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "The {0} is out of range.", nameof(bootState)));
                }
            }
        }

        public bool IsProgrammingProtocolStateSettled
        {
            get
            {
                if (!IsFirmwareStateSettled)
                {
                    return false;
                }

                // Rom, Unknown and None boots never wait for the protocol.
                if (bootState != InstrumentBootState.Nvram && bootState != InstrumentBootState.Ram)
                {
                    return true;
                }

                // NotReady cannot reach this switch, because IsFirmwareStateSettled has already
                // returned false for it.
                switch (firmwareState)
                {
                case InstrumentFirmwareState.RamNormalBoot:
                case InstrumentFirmwareState.NormalBoot:
                    return protocolState == InstrumentProgrammingProtocolState.Ready;
                case InstrumentFirmwareState.DebugBoot:
                case InstrumentFirmwareState.BatteryTooLowToBoot:
                    return true;
                default:
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "The {0} is out of range.", nameof(firmwareState)));
                }
            }
        }

        public bool IsApplicationStateSettled
        {
            get
            {
                if (!IsProgrammingProtocolStateSettled)
                {
                    return false;
                }

                // Without a Ready protocol, the application state is not waited for.
                if (protocolState != InstrumentProgrammingProtocolState.Ready)
                {
                    return true;
                }

                // Only NotReady counts as still changing; a failed security check, the charger and
                // Error are final.
                switch (applicationState)
                {
                case InstrumentApplicationState.NotReady:
                    return false;
                case InstrumentApplicationState.Ready:
                case InstrumentApplicationState.InstrumentInCharger:
                case InstrumentApplicationState.SecurityCheckFails:
                case InstrumentApplicationState.Error:
                    return true;
                default:
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "The {0} is out of range.", nameof(applicationState)));
                }
            }
        }

        public bool IsBatteryLevelSettled
        {
            get
            {
                if (!IsProgrammingProtocolStateSettled)
                {
                    return false;
                }

                if (protocolState != InstrumentProgrammingProtocolState.Ready)
                {
                    return true;
                }

                // NotOk counts as not yet settled, while Ok and every other battery state count as
                // settled.
                if (batteryState == InstrumentBatteryState.NotOk)
                {
                    return false;
                }

                return true;
            }
        }

        public bool CheckInstrumentFound(bool throwsIfNotReady)
        {
            // Reference comparison: only the None instance counts as not found, so a decoded state
            // with an Unknown boot still returns true.
            if (this != None)
            {
                return true;
            }

            if (throwsIfNotReady)
            {
                // Raised as lost communication with retry true.
                throw new NinjagoException(ErrorId.InstrumentCommunicationLost, true, "The instrument is not found");
            }

            return false;
        }

        public bool CheckInstrumentKnown(bool throwsIfNotReady)
        {
            if (IsKnown())
            {
                return true;
            }

            if (throwsIfNotReady)
            {
                throw new NinjagoException(ErrorId.InstrumentVerifyReadyFailed, true, "Unknown instrument attached: " + this);
            }

            return false;
        }

        public bool CheckInstrumentFirmwareReady(VerifyInstrumentOptions checkOptions, bool throwsIfNotReady)
        {
            // A check whose flag is absent from checkOptions passes without looking at the state;
            // the application and battery checks below work the same way.
            if (checkOptions.HasFlag(VerifyInstrumentOptions.FirmwareReady) && !IsFirmwareReady())
            {
                if (throwsIfNotReady)
                {
                    throw new NinjagoException(ErrorId.InstrumentVerifyReadyFailed, true, "Instrument firmware is not ready " + this);
                }

                return false;
            }

            return true;
        }

        public bool CheckInstrumentApplication(VerifyInstrumentOptions checkOptions, bool throwsIfNotReady)
        {
            if (checkOptions.HasFlag(VerifyInstrumentOptions.ApplicationReady) && !IsApplicationReady())
            {
                if (throwsIfNotReady)
                {
                    // The error id and retry flag depend on the cause. A failed security check or
                    // the charger throws with retry false under its own id. NotReady and Error
                    // throw InstrumentVerifyReadyFailed with retry true.
                    switch (applicationState)
                    {
                    case InstrumentApplicationState.Ready:
                        break;
                    case InstrumentApplicationState.SecurityCheckFails:
                        throw new NinjagoException(
                            ErrorId.SecurityCheckFails,
                            false,
                            $"Instrument eSW application is not booted:\r\n{this}.");
                    case InstrumentApplicationState.InstrumentInCharger:
                        throw new NinjagoException(
                            ErrorId.InstrumentInCharger,
                            false,
                            $"Instrument eSW application is not booted:\r\n{this}.");
                    case InstrumentApplicationState.NotReady:
                    case InstrumentApplicationState.Error:
                        throw new NinjagoException(
                            ErrorId.InstrumentVerifyReadyFailed,
                            true,
                            $"Instrument application is not ready  {this}.");
                    default:
                        throw new InvalidOperationException("Invalid InstrumentApplicationState");
                    }
                }

                return false;
            }

            return true;
        }

        public bool CheckInstrumentBatteryLevelOk(VerifyInstrumentOptions checkOptions, bool throwsIfNotReady)
        {
            // Goes through IsBatteryLevelOk, so a protocol that is not Ready also fails this
            // check.
            if (checkOptions.HasFlag(VerifyInstrumentOptions.BatteryLevel) && !IsBatteryLevelOk())
            {
                if (throwsIfNotReady)
                {
                    throw new NinjagoException(
                        ErrorId.InstrumentBatteryLowFail,
                        true,
                        "The battery level is too low to fit the instrument " + this);
                }

                return false;
            }

            return true;
        }

        public ProgrammingProtocolVersions GetProgrammingProtocolVersion()
        {
            return programmingProtocolVersion;
        }

        private void Initialize(
            int chipFamily,
            int fwVersion,
            byte fwState,
            byte eswState,
            int protocolVersion,
            IInstrumentStateParserFactory instrumentStateParserFactory)
        {
            // The boot state is computed first because the parser factory is chosen from it and
            // the firmware version.
            this.bootState = GetBootState(chipFamily, fwVersion, fwState);
            IInstrumentStateParser instrumentStateParser = instrumentStateParserFactory.Create(fwVersion, bootState);
            // FwState0 alone feeds the firmware, protocol and battery states, and together with
            // the protocol version it gives the protocol version enum. FwState1 feeds only the
            // application state.
            this.firmwareState = instrumentStateParser.GetFirmwareState(fwState);
            this.protocolState = instrumentStateParser.GetProgrammingProtocolState(fwState);
            this.batteryState = instrumentStateParser.GetBatteryState(fwState);
            this.programmingProtocolVersion = instrumentStateParser.GetProgrammingProtocolVersion(fwState, protocolVersion);
            this.applicationState = instrumentStateParser.GetApplicationState(eswState);
        }

        private static int GetIntValue(IDictionary<string, int> state, string key, int defaultValue = -1)
        {
            return !state.TryGetValue(key, out int firmwareVersion)
                ? defaultValue
                : firmwareVersion;
        }

        private static byte GetByteValue(IDictionary<string, int> state, string key, int defaultValue = -1)
        {
            // The narrowing keeps the low 8 bits in the default unchecked context: a missing key's
            // -1 becomes 255, and 0x1C3 becomes 0xC3.
            return (byte)GetIntValue(state, key, defaultValue);
        }

        private static InstrumentBootState GetBootState(int chipFamily, int fwVersion, byte firmwareState)
        {
            switch (chipFamily)
            {
            case AuroraChipFamily:
            case AuroraCosmicDspChipFamily:
                // Bits 7 and 6 of FwState0 give a value from 0 to 3: FwState0 0x83 gives 0x80 >> 6
                // = 2. A value with no InstrumentBootState member maps to Unknown.
                int value = (firmwareState & 0xC0) >> 6;
                if (!Enum.IsDefined(typeof(InstrumentBootState), value))
                {
                    return InstrumentBootState.Unknown;
                }

                var bootState = (InstrumentBootState)value;
                // Rom is accepted only with firmware version 2 or below, and Nvram only with
                // exactly 2; Ram passes for any version. A missing FwVersion (-1) therefore keeps
                // Rom but turns Nvram into Unknown.
                switch (bootState)
                {
                case InstrumentBootState.Rom when fwVersion > 2:
                    return InstrumentBootState.Unknown;
                case InstrumentBootState.Nvram when fwVersion != 2:
                    return InstrumentBootState.Unknown;
                }

                return bootState;
            // Any other chip family gives Unknown, which makes IsKnown false.
            default:
                return InstrumentBootState.Unknown;
            }
        }

        public override string ToString()
        {
            // Starts with an empty line, so when the Check methods append this text to an
            // exception message, the fields begin on their own line. The charger and security
            // lines are added only for those two application states.
            var sb = new StringBuilder();
            sb.AppendLine();
            sb.AppendLine($"{nameof(this.IsKnown)} : {this.IsKnown()}");
            sb.AppendLine($"{nameof(this.IsBatteryLevelOk)} : {this.IsBatteryLevelOk()}");
            sb.AppendLine($"ApplicationReady : {this.IsApplicationReady()}");

            switch (applicationState)
            {
            case InstrumentApplicationState.SecurityCheckFails:
                sb.AppendLine("\tInstrument is not booted because the security check fails, the instrument security might be compromised.");
                break;
            case InstrumentApplicationState.InstrumentInCharger:
                sb.AppendLine("\tInstrument is not booted because it is in the charger.");
                break;
            }

            sb.AppendLine($"{nameof(this.IsFirmwareReady)} : {this.IsFirmwareReady()}");
            sb.AppendLine($"{nameof(this.IsInProgrammingMode)} : {this.IsInProgrammingMode()}");
            sb.AppendLine($"{nameof(this.IsInRamBootMode)} : {this.IsInRamBootMode()}");
            sb.AppendLine($"ProgrammingProtocolVersion : {this.programmingProtocolVersion}");

            return sb.ToString();
        }
    }
}
