/*
 * Collects the string keys for tinnitus production registers, their units, trimmers and trimmer
 * units, along with the value strings those registers and trimmers hold. It also provides two
 * converters between them. On the trimmer side, noise type is one value, while the registers keep
 * noise type and signal modulation apart. ConvertToNoiseTypeTrimmer folds the pair into one
 * trimmer string, and ConvertToNoiseTypeProdRegs splits it back into a noise type and a flag that
 * is true exactly when the modulation was "Ocean". All comparisons against these constants are
 * ordinal, case-sensitive string equality.
 */
namespace Galmeria.Phoenix.BusinessLogic
{
    using System;

    internal static class TinnitusNames
    {
        /// <summary>
        /// These are the register names used when reading and writing production registers.
        /// LevelSteeringProdRegsName holds the same string as LevelSteeringTrimmerName below, so
        /// either constant addresses the same register.
        /// </summary>
        public const string LevelSteeringProdRegsName = "LevelSteeringOn";
        public const string MuteMicrophoneProdRegsName = "MicrophoneInput";
        public const string NoiseTypeProdRegsName = "NoiseType";
        public const string ShapingLevelProdRegsName = "ShapingLevel";
        public const string SignalModulationProdRegsName = "SignalModulation";
        public const string SignalGeneratorProdRegsName = "SignalGeneratorOn";
        public const string TinnitusProdRegsUnitName = "TinnitusSound";

        /// <summary>
        /// Each volume-control unit and enable name comes in a program-scope and a general-scope
        /// form, and the caller picks the constant for the scope it is addressing.
        /// </summary>
        public const string TinnitusLocalVcProdRegsUnitNameProgramScope = "TinnitusLocalVolumeControl";
        public const string TinnitusLocalVcProdRegsUnitNameGeneralScope = "LocalControl";
        public const string TinnitusVcStateProdRegsNameProgramScope = "TinnitusLocalVolumeControlEnable";
        public const string TinnitusVcStateProdRegsNameGeneralScope = "LocalTinnitusVolumeControlEnable";

        public const string TinnitusBinauralVcProdRegsName = "BinauralTinnitusVolumeControl";
        public const string TinnitusVcProdRegsUnitName = "TinnitusVolume";
        public const string MaxVcGlobalProdRegsName = "VolumeControlMaxLimitGlobal";
        public const string MaxVcLocalProdRegsName = "VolumeControlMaxLimitLocal";
        public const string MinVcGlobalProdRegsName = "VolumeControlMinLimitGlobal";
        public const string MinVcLocalProdRegsName = "VolumeControlMinLimitLocal";

        public const string TinnitusHcpVcProdRegsUnitName = "TinnitusVolumeHCP";
        public const string TinnitusMaxVcHcpProdRegsName = "VolumeControlMax";
        public const string TinnitusMinVcHcpProdRegsName = "VolumeControlMin";

        /// <summary>
        /// Trimmer names mostly differ from the register names above, for example
        /// "AmplitudeModulation" for the trimmer against "SignalModulation" for the register.
        /// </summary>
        public const string LevelSteeringTrimmerName = "LevelSteeringOn";
        public const string NoiseTypeTrimmerName = "NoiseType";
        public const string SignalModulationTrimmerName = "AmplitudeModulation";
        public const string TinnitusOnTrimmerName = "TinnitusOnOff";
        public const string TinnitusTrimmerUnitName = "Tinnitus";
        public const string OverallVolumeTrimmerName = "OverallVolume";
        public const string ShapingLevelTrimmerName = "FilterSettingsStore";
        public const string CollapsedShapingLevelTrimmerName = "CollapsedFilterSettingsStore";
        public const string Collapsed3ShapingLevelTrimmerName = "Collapsed3ShapingLevel";
        public const string Collapsed6ShapingLevelTrimmerName = "Collapsed6ShapingLevel";
        public const string Collapsed16ShapingLevelTrimmerName = "Collapsed16ShapingLevel";
        public const string VcEnabledTrimmerName = "TinnitusVolumeControlOnOff";
        public const string VolumeControlRangeTrimmerName = "VolumeControlRange";
        public const string BinauralTinnitusVolumeControlOnOff = "BinauralTinnitusVolumeControlOnOff";
        public const string MpoTrimmerName = "MPO";
        public const string MpoLegalizationTrimmerName = "MPOLegalization";
        public const string CollapsedMpoTrimmerName = "CollapsedMPO";
        public const string Collapsed3MpoTrimmerName = "Collapsed3MPO";
        public const string Collapsed6MpoTrimmerName = "Collapsed6MPO";
        public const string Collapsed16MpoTrimmerName = "Collapsed16MPO";

        /// <summary>
        /// SignalGeneratorOff and OffSignalModulation share the string "Off", so comparing a
        /// microphone input register with SignalGeneratorOff tests for that same "Off" value.
        /// </summary>
        public const string SignalGeneratorOff = "Off";
        public const string SignalGeneratorOn = "On";
        public const string OceanSignalModulation = "Ocean";
        public const string OffSignalModulation = "Off";
        /// <summary>
        /// Shaped, White, Pink and Red are valid both as register noise types and as trimmer
        /// values. The three Ocean-based strings exist only on the trimmer side, where they carry
        /// the Ocean modulation inside the noise type.
        /// </summary>
        public const string ShapedNoiseType = "Shaped";
        public const string WhiteNoiseType = "White";
        public const string PinkNoiseType = "Pink";
        public const string RedNoiseType = "Red";
        public const string WhiteBasedOceanNoiseType = "Ocean1";
        public const string PinkBasedOceanNoiseType = "Ocean2";
        public const string RedBasedOceanNoiseType = "Ocean3";

        public const string EnableStateName = "Enable";
        public const string DisableStateName = "Disable";

        /// <summary>
        /// Folds a register noise type and modulation into a single trimmer value. Only the exact
        /// string "Ocean" counts as ocean modulation, so any other modulation, including null,
        /// keeps the plain noise type. For example, ("Pink", "Ocean") gives "Ocean2" and ("Pink",
        /// "Off") gives "Pink".
        /// </summary>
        public static string ConvertToNoiseTypeTrimmer(string noiseTypeProdRegs, string modulationProdRegs)
        {
            bool isOcean = modulationProdRegs == OceanSignalModulation;
            switch (noiseTypeProdRegs)
            {
                // Shaped noise has no ocean counterpart, so the Ocean combination is rejected
                // instead of being mapped to another value.
                case ShapedNoiseType:
                    if (isOcean)
                    {
                        throw new ArgumentException("Shaped noise type cannot be used with the Ocean signal modulation",
                                                    nameof(noiseTypeProdRegs));
                    }

                    return ShapedNoiseType;
                case WhiteNoiseType:
                    return isOcean ? WhiteBasedOceanNoiseType : WhiteNoiseType;
                case PinkNoiseType:
                    return isOcean ? PinkBasedOceanNoiseType : PinkNoiseType;
                case RedNoiseType:
                    return isOcean ? RedBasedOceanNoiseType : RedNoiseType;
                // A null noise type matches no case and lands here, and the message shows "<null>"
                // in its place.
                default:
                    throw new ArgumentException("Unsupported noise type: " + (noiseTypeProdRegs ?? "<null>"),
                                                nameof(noiseTypeProdRegs));
            }
        }

        /// <summary>
        /// Splits a trimmer value into the base register noise type and a flag saying whether
        /// modulation must be Ocean, the reverse of ConvertToNoiseTypeTrimmer. It never yields a
        /// modulation string for the non-ocean case, so the caller decides which modulation to
        /// keep. For example, "Ocean3" gives ("Red", true) and "Red" gives ("Red", false).
        /// </summary>
        public static void ConvertToNoiseTypeProdRegs(string noiseTypeTrimmer,
                                                      out string noiseTypeProdRegs,
                                                      out bool isModulationOcean)
        {
            switch (noiseTypeTrimmer)
            {
                case ShapedNoiseType:
                    noiseTypeProdRegs = ShapedNoiseType;
                    isModulationOcean = false;
                    break;
                case WhiteNoiseType:
                    noiseTypeProdRegs = WhiteNoiseType;
                    isModulationOcean = false;
                    break;
                case PinkNoiseType:
                    noiseTypeProdRegs = PinkNoiseType;
                    isModulationOcean = false;
                    break;
                case RedNoiseType:
                    noiseTypeProdRegs = RedNoiseType;
                    isModulationOcean = false;
                    break;
                case WhiteBasedOceanNoiseType:
                    noiseTypeProdRegs = WhiteNoiseType;
                    isModulationOcean = true;
                    break;
                case PinkBasedOceanNoiseType:
                    noiseTypeProdRegs = PinkNoiseType;
                    isModulationOcean = true;
                    break;
                case RedBasedOceanNoiseType:
                    noiseTypeProdRegs = RedNoiseType;
                    isModulationOcean = true;
                    break;
                // Unknown strings and null throw here, so no caller receives a guessed noise type.
                default:
                    throw new ArgumentException("Unsupported noise type trimmer: " + (noiseTypeTrimmer ?? "<null>"),
                                                nameof(noiseTypeTrimmer));
            }
        }
    }
}
