/*
 * WCF service contract for battery replacements in a fitting session: saving new battery serial
 * numbers, reading the replacement history and checking a single serial number.
 */
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.ClientManager
{
    [ServiceContract]
    public interface IBatteryReplacementManager
    {
        /// <summary>
        /// One-way, unlike the two queries below, so nothing about the outcome of the save is
        /// returned to the caller.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SaveBatteryReplacement(string fittingSessionId, Sideable<string> newBatterySerialNumbers);

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        BatteryReplacement[] GetBatteryReplacementHistory(string fittingSessionId);

        [OperationContract(IsOneWay = false)]
        [Galmeria.Phoenix.SkipQueue]
        bool IsBatteryNumberValid(string batterySerialNumber);
    }
}
