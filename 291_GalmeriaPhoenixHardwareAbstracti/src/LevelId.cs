namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    /// <summary>
    /// Numbers are explicit so values on the wire stay stable. Levels 1 to 7 and 10 to 16 carry
    /// their dB figure in the name.
    /// </summary>
    public enum LevelId
    {
        Undefined = 0,
        Soft50 = 1,
        Soft55 = 2,
        Avg60 = 3,
        Avg65 = 4,
        Avg70 = 5,
        Loud75 = 6,
        Loud80 = 7,
        MpoOnEar = 8,
        MpoTestBox = 9,
        BroadBand50 = 10,
        BroadBand55 = 11,
        BroadBand60 = 12,
        BroadBand65 = 13,
        BroadBand70 = 14,
        BroadBand75 = 15,
        BroadBand80 = 16
    }
}
