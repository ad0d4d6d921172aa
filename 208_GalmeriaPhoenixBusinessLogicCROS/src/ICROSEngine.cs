namespace Galmeria.Phoenix.BusinessLogic.CROSEngine
{
    /// <summary>
    /// The CROS engine: whether a family or instrument supports CROS, and the CROS reception of a
    /// side with its source mixing.
    /// </summary>
    public interface ICROSEngine
    {
        bool FamilySupportsCROS(string family, System.Version releasePackageVersion);

        bool InstrumentSupportsCROS(HipcConfiguration instrument);

        bool GetCROSReception(SessionData sessionData, StrictSide side);

        string[] SetCROSReception(SessionData sessionData, StrictSide side, bool enable, bool forceUpdate = false);

        void SetCrosSourceMixingInitial(SessionData sessionData, StrictSide side, ProgramSlot programSlot);
    }
}
