namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    /// <summary>
    /// Explicit numbers keep serialized values stable. None is a separate value from Undefined.
    /// </summary>
    public enum RationaleId
    {
        Undefined = 0,
        DslAdult = 1,
        DslChild = 2,
        NalNl2 = 3,
        NalNl1 = 4,
        CamfitEq = 5,
        CamfitRest = 6,
        None = 7
    }
}
