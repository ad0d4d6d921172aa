namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    // Names of ProdRegs units, registers and trimmers, and the string values they take, as the
    // trimmer validations and transformations name them. A unit is a class whose members name its
    // registers (read with nameof); a value holder names the strings a register takes.

    /// <summary>The LocalControl unit.</summary>
    internal sealed class LocalControl
    {
        public string BinauralBroadbandOnOff { get; set; }
        public string BinauralCompressionCoordination { get; set; }
        public string BinauralMuteControl { get; set; }
        public string BinauralProgramSelection { get; set; }
        public string BinauralTinnitusVolumeControl { get; set; }
        public string BinauralVolumeControl { get; set; }
        public string LocalProgramChangeEnable { get; set; }
    }

    /// <summary>The volume-control registers of the LocalControl unit.</summary>
    internal sealed class LocalControlVolumeControl
    {
        public string LocalVolumeControlEnable { get; set; }
    }

    /// <summary>The program unit registers of the signal generator.</summary>
    internal sealed class HiProg
    {
        public string SignalGeneratorOn { get; set; }
    }

    internal static class LocalControlButtonActivityValues
    {
        internal const string Enable = "Enable";
        internal const string Disable = "Disable";
    }

    internal static class LocalControlBinauralBroadbandOnOffValues
    {
        internal const string Enable = "Enable";
        internal const string Disable = "Disable";
    }

    internal static class LocalControlProgramChangeEnableValues
    {
        internal const string Enable = "Enable";
        internal const string Disable = "Disable";
    }

    internal static class OffOnStringValues
    {
        internal const string Off = "Off";
        internal const string On = "On";
    }

    internal static class TrimmerNames
    {
        internal const string Enable = "Enable";
        internal const string Disable = "Disable";
        internal const string BinauralProgramChangeOnOff = "BinauralProgramChangeOnOff";
        internal const string BinauralTinnitusVolumeControl = "BinauralTinnitusVolumeControl";
        internal const string BinauralTinnitusVolumeControlOnOff = "BinauralTinnitusVolumeControlOnOff";
        internal const string BinauralVolumeControl = "BinauralVolumeControl";
        internal const string ControlDirectionOnOff = "ControlDirectionOnOff";
        internal const string LocalVolumeControlEnable = "LocalVolumeControlEnable";
        internal const string MaxWearingTimeMaxVC = "MaxWearingTimeMaxVC";
        internal const string VolumeControlMax = "VolumeControlMax";
        internal const string VolumeControlMin = "VolumeControlMin";
    }

    internal static class ProdRegConstants
    {
        internal const string ShapingLevel = "ShapingLevel";
        internal const string VolumeControlMaxLimitGlobal = "VolumeControlMaxLimitGlobal";
        internal const string VolumeControlMaxLimitLocal = "VolumeControlMaxLimitLocal";
        internal const string VolumeControlMinLimitGlobal = "VolumeControlMinLimitGlobal";
        internal const string VolumeControlMinLimitLocal = "VolumeControlMinLimitLocal";
    }

    internal static class UnitNames
    {
        internal const string TinnitusSound = "TinnitusSound";
    }

    internal static class TrimmerTypes
    {
        internal const TrimmerType Matrix = TrimmerType.Matrix;
    }
}

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    /// <summary>
    /// The binaural hardware constraint under the name the master-switch validation uses:
    /// Inactive is the case where the hardware puts no constraint on the binaural controls.
    /// </summary>
    internal static class LocalControlHardwareConstraints
    {
        internal const BinauralHardwareConstraint Inactive = BinauralHardwareConstraint.WL;
    }
}
