namespace Galmeria.Cosmos
{
    /// <summary>
    /// Run image of the Magda: the byte InfoVersion reports and BootRunImage takes.
    /// </summary>
    public enum EImageMode : byte
    {
        BootLoader = 0,
        Application = 1,
        Service = 2,
    }

    /// <summary>
    /// Status byte of the settings interface commands.
    /// </summary>
    public enum SETTINGINTERFACE_STATUS : byte
    {
        DONE = 1,
    }

    /// <summary>
    /// Status byte of the settings interface commands, as the settings plug-in names it.
    /// </summary>
    public enum SettingsInterface : byte
    {
        StatusSuccess = SETTINGINTERFACE_STATUS.DONE,
    }

    /// <summary>
    /// Product number carried in the smart PID of the device.
    /// </summary>
    public enum EDeviceType : ushort
    {
        eMagda = 3,
    }
}
