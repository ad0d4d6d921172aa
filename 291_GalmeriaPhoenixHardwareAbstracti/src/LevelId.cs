namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    /// <summary>
    /// Numbers are explicit so values on the wire stay stable. Levels 1 to 7 and 10 to 16 carry
    /// their dB figure in the name; the maximum-output levels the measurements read by number are
    /// 270 and up.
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
        BroadBand80 = 16,
        SREM_SoftOSPL = Soft50,
        SREM_SoftOSPL60 = Soft55,
        SREM_AverageOSPL = Avg60,
        SREM_AverageOSPL65 = Avg65,
        SREM_AverageOSPL70 = Avg70,
        SREM_LoudOSPL = Loud75,
        SREM_LoudOSPL80 = Loud80,
        REM_Soft = BroadBand50,
        REM_Soft55 = BroadBand55,
        REM_Average = BroadBand60,
        REM_Average65 = BroadBand65,
        REM_Average70 = BroadBand70,
        REM_Loud = BroadBand75,
        REM_Loud80 = BroadBand80,
        SREM_MPO85 = 270,
        SREM_MPO90 = 271,
        MPO_1100 = 272,
        MPO_1600 = 273,
        Soft = Soft50,
        Speech = Soft55,
        Level60 = Avg60,
        Loud = Avg65,
        Level70 = Avg70,
        Hard = Loud75,
        Level80 = Loud80,
        Mpo = 274,
        Ucl = 275,
        CarboMpo = 276,
        SpeechMapping = Avg65
    }
}
