/*
 * Asynchronously collects the user's decisions on a fitting session's binaural settings conflicts;
 * UserDecisionProvided passes an array of such decisions back in.
 */
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic;
using Syrora.AudiologyService; // BinauralSettingsType
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;


namespace Galmeria.Phoenix.CommonUI.Support.ConnectDetect
{
    public interface IBinauralSettingsDecisionCollector
    {
        Task<BinauralConflictDecision[]> Collect(string fittingSessionId, BinauralSettingsType[] conflicts);

        void UserDecisionProvided(BinauralConflictDecision[] result);
    }
}
