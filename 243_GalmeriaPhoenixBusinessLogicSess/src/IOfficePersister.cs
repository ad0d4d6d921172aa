namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    using System.Collections.Generic;

    using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
    using Galmeria.Phoenix.BusinessLogic.Office;

    /// <summary>
    /// Boundary between the office storage model and the business-logic session; the Assign methods
    /// fill an existing SessionData in place.
    /// </summary>
    public interface IOfficePersister
    {
        /// <summary>
        /// Transforms a Business Logic <see cref="SessionData"/> to an Office level data
        /// </summary>
        OfficeSessionData CreateOfficeSession(SessionData sessionData);

        /// <summary>
        /// Transforms an Office level data <see cref="OfficeSessionData"/> to Business Logic <see cref="SessionData"/>
        /// </summary>
        SessionData CreateBusinessLogicSession(OfficeSessionData officeSession);

        void AssignClientData(SessionData sessionData, OfficeClientData officeClientData);

        void AssignClientProfileData(SessionData sessionData, OfficeSessionData officeSession);

        void AssignAudiogramData(SessionData sessionData, OfficeAudiogramData officeAudiogramData);
        /// <summary>
        /// This method will not assign the HCP preference target fitting method to SessionData.ClientData.FittingMethod.
        /// The caller is responable to do .
        /// </summary>
        void AssignAudiometricData(SessionData sessionData, OfficeAudiogramData officeAudiogramData);
        void AssignInstrumentLoggingData(SessionData sessionData, IList<DataItem> officeLoggingData);

        /// <summary>
        /// Serializes a <see cref="MemorySession"/> to a <see cref="DataItem"/>
        /// </summary>
        DataItem SerializeMemorySession(Sideable<MemorySession> memorySession);

        /// <summary>
        /// Validates presence and consistency of essential session data:
        /// selected target fitting method, device fitting software
        /// version, fitted instrument
        /// </summary>
        /// <param name="officeSession">Office front end data object</param>
        /// <returns>Check result with the encountered issue, if any</returns>
        LoadResult Validate(OfficeSessionData officeSession, bool performUpgrade);

        /// <summary>
        /// defaultHcpPreferences supplies fields that older stored user data may lack when it is
        /// merged in.
        /// </summary>
        void AssignUserData(SessionData sessionData, string officeUserData, string defaultHcpPreferences);

        string GetUserData(SessionData sessionData);

        bool CanProcessFastViews(OfficeConnectionKey connectionKey);

        int? MaxFastViewSize(OfficeConnectionKey connectionKey);

        /// <summary>
        /// Returns per side the REM data types that were actually assigned.
        /// </summary>
        Sideable<RemDataType[]> AssignREMData(SessionData sessionData, OfficeRemData officeREMData, RemDataType[] remDataType);

        /// <summary>
        /// Returns null unless both sides of the measured audiogram are present.
        /// </summary>
        OfficeAudiogramData ConvertToOfficeAudiogram(Sideable<AudiogramSet> measuredAudiogram);
    }
}
