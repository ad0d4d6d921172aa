/*
 * Service name strings for UTL services; because they are const, callers compile the values in and
 * must be rebuilt when a value changes.
 */
namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

public static class UtlServiceNames
{
    public const string Auracast = "Auracast";
    public const string Battery = "battery";
    /// <summary>
    /// The constant name uses British spelling, but the value uses American spelling.
    /// </summary>
    public const string Equaliser = "equalizer";
    public const string HiState = "hi_state";
    public const string ProgramControl = "program_control";
    /// <summary>
    /// The value is unrelated to the constant name, so always use the constant.
    /// </summary>
    public const string SoundBooster = "mcesystemcontrol";
    public const string Tinnitus = "tinnitus";
    public const string VolumeControl = "volume_control";
    public const string HiLogs = "hilogs";
    public const string CoreDump = "core_dump";
    public const string UserInterfaceConfiguration = "user_interface_configuration";
    public const string Dfu = "dfu_server";
}
