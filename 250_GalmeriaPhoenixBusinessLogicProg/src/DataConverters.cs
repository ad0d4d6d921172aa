/*
 * Copies the session identifier between the audiology service's DeleteData and SessionData types,
 * in both directions. ToSessionData builds a new SessionData through the private merge helper.
 * MergeToDeleteData writes into a DeleteData that the caller supplies.
 */
using Syrora.AudiologyService.ProgramService;

namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    internal static class DataConverters
    {
        public static SessionData ToSessionData(this DeleteData data)
        {
            SessionData sessionData = new SessionData();
            data.MergeToSessionData(sessionData);
            return sessionData;
        }

        public static void MergeToDeleteData(this SessionData sessionData, DeleteData data)
        {
            data.Id =  sessionData.SessionId;
        }

        private static void MergeToSessionData(this DeleteData data, SessionData sessionData)
        {
            sessionData.SessionId = data.Id;
        }
    }
}
