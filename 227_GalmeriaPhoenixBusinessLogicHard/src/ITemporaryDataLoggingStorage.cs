/*
 * Checks whether a patient has given consent of a given consent type. It saves a named generic
 * data object for one side of a session and clears conversation activity or temporary logging
 * data.
 */
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

public interface ITemporaryDataLoggingStorage
{
    bool IsConsentGiven<T>(ClinicalPatient clinicalPatient) where T : ClientConsentBase;

    void SaveTemporaryData(SessionData sessionData, StrictSide side, IGenericDataObject genericDataObject, string genericDataObjectName);

    void ResetConversationActivityData(ConversationTracking conversationTracking);

    void RemoveTemporaryDataLogging(GenericSystemData genericSystemData);
}
