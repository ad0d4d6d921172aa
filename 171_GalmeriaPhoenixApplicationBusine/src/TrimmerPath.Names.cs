/*
 * Gives the PushButtonTrimmerConstants values nested names: a unit name, local and binaural
 * trimmer names, and the enable value. Being constants, these values are compiled into the code
 * that reads them, so changing PushButtonTrimmerConstants requires rebuilding those readers.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade;

// The unit and trimmer names 179's push-button view models (CallControlCommands, TinnitusVolumeControlViewModel) read
// through TrimmerPath.Names and TrimmerValues; the names are PushButtonTrimmerConstants' own.
public static partial class TrimmerPath
{
    public static class Names
    {
        public static class UnitPath
        {
            public const string LocalControl = PushButtonTrimmerConstants.SwitchUnit;
        }

        public static class LocalControlPath
        {
            public const string TinnitusVolumeControlOnOff = PushButtonTrimmerConstants.TinnitusVolumeControlTrimmer;
        }

        public static class BinauralLocalControlPath
        {
            public const string CallControlOnOff = PushButtonTrimmerConstants.CallControlTrimmer;

            public const string TinnitusControlDirectionOnOff = PushButtonTrimmerConstants.TinnitusControlDirectionTrimmerName;

            public const string BinauralTinnitusVolumeControlOnOff = PushButtonTrimmerConstants.BinauralTinnitusVolumeControlTrimmer;
        }
    }
}

/// <summary>
/// TrimmerValues sits at namespace level, outside TrimmerPath, so it is read as TrimmerValues
/// rather than through TrimmerPath.Names.
/// </summary>
public static class TrimmerValues
{
    public static class TinnitusVolumeControlEnableDisable
    {
        public const string Enable = PushButtonTrimmerConstants.True;
    }
}
