namespace Galmeria.Phoenix.BusinessLogic.PediatricFittingModeEngine
{
    /// <summary>
    /// The pediatric fitting mode: entering and leaving it for a session, the pediatric client
    /// and whether child safety applies.
    /// </summary>
    public interface IPediatricFittingModeEngine
    {
        void TryToEnterPediatricFittingMode(SessionData sessionData);

        void ExitPediatricFittingMode(SessionData sessionData);

        void UnconditionallyExitPediatricFittingMode(SessionData sessionData);

        PediatricClient GetPediatricClient(SessionData sessionData);

        bool IsChildSafetyApplicable(ClientData clientData);

        bool IsChildSafetyApplicable(int ageInMonths);
    }
}
