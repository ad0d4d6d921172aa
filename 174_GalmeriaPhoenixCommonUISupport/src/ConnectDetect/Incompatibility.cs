namespace Galmeria.Phoenix.CommonUI.Support.ConnectDetect
{
    /// <summary>
    /// Kinds of conflict a connection can report.
    /// </summary>
    public enum Incompatibility
    {
        Programs,
        TinnitusSettings,
        ReadOnlyTinnitusSettings,
        SSD,
        TinnitusForcedOff,
        VolumeControlRangeHCP,
        ProgramLabels,
        UseInSitu
    }
}
