/*
 * WCF service contract for storing and reading fitting default preferences for a session; the
 * setter is one-way, so callers get no reply or fault back from it.
 */
using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.PreferenceManager
{
    [ServiceContract]
    public interface IPreferenceManager
    {
        [OperationContract(IsOneWay = true)]
        void SetFittingDefaultPreferences(string sessionId, PreferenceData preferenceData);

        [OperationContract]
        [SkipQueue]
        PreferenceData GetFittingDefaultPreferences(string sessionId);

        [OperationContract]
        [SkipQueue]
        PreferenceData GetFactorySettingsFittingDefaultPreferences(string sessionId);
    }
}
