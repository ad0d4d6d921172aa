using System;
using System.Collections.Generic;
using Galmeria.Office.DataProvider;

// ReSharper disable InheritdocConsiderUsage

// ReSharper disable once CheckNamespace
namespace Galmeria.Office.Noah4
{
    /// <summary>
    /// Primitive Noah4 DAO layer for NHP.
    /// </summary>
    public interface INoah4DAO : IDisposable
    {
        /// <summary>
        /// Inits.
        /// </summary>
        /// <param name="moduleId">Id of the module inquiring.</param>
        /// <returns>Database information structure.</returns>
        OasConnectionStatus InitModule(int moduleId);

        /// <summary>
        /// Inits the print handler for module, call this after init module.
        /// </summary>
        /// <param name="moduleId">Id of the module inquiring.</param>
        void InitPrintHandlerForModule(int moduleId);

        /// <summary>
        /// Returns all session IDs.
        /// </summary>
        /// <returns>List with all session IDs.</returns>
        IList<SessionId> GetSessionIds();

        /// <summary>
        /// Saves the user data.
        /// </summary>
        /// <param name="value">The value.</param>
        void SaveUserData(string value);

        /// <summary>
        /// Gets the user data.
        /// </summary>
        string UserData { get; }

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// Gets the patient id.
        /// </summary>
        int PatientId { get; }

        /// <summary>
        /// Gets the recording date of the specified session.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>Recording date of this session</returns>
        DateTime GetSessionDate(ISessionId sessionId);

        /// <summary>
        /// Gets the initial session id.
        /// </summary>
        ISessionId InitialSessionId { get; }

        /// <summary>
        /// Gets the current session id.
        /// </summary>
        ISessionId CurrentSessionId { get; }

        /// <summary>
        /// Gets the module id of the specified session.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>Module id of the specified session</returns>
        int GetSessionModuleId(ISessionId sessionId);

        /// <summary>
        /// Gets information about the instrument.
        /// </summary>
        /// <param name="side">Left or right.</param>
        /// <param name="sessionId">The session id.</param>
        /// <returns>Instrument summary for the specified session</returns>
        InstrumentSummary GetInstrumentSummary(StrictSide side, ISessionId sessionId);

        /// <summary>
        /// Gets the audiogram.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>Audiogram of the specified session</returns>
        AudiogramData GetAudiogram(ISessionId sessionId);

        /// <summary>
        /// Gets the latest audiogram.
        /// </summary>
        AudiogramData LatestAudiogram { get; }

        /// <summary>
        /// Sets the audiogram data for the active session.
        /// Will also update audiogram_id in action table of session.
        /// </summary>
        /// <param name="audiogramData">The audiogram data.</param>
        /// <param name="sessionId">session ID of the session in which the audiogram data will be stored.</param>
        void SetActiveAudiogram(AudiogramData audiogramData, ISessionId sessionId);

        /// <summary>
        /// Returns the latest REM data.
        /// The latest REM data is the data with the highest date_created.
        /// </summary>
        /// <returns>The latest REM data</returns>
        /// <remarks>Should be calculated from the results of GetAllInSituRECDMeasurementData.</remarks>
        IRemData GetLatestRemData();

        /// <summary>
        /// Returns the latest REM data for the corresponding module.
        /// </summary>
        /// <param name="moduleId">The id of the second module associated with the In-Situ RECD measurement</param>
        /// <returns>The latest REM data by module id</returns>
        IRemData GetLatestRemDataByModuleId(int moduleId);

        /// <summary>
        /// Parses the sessions from DOS database format.
        /// </summary>
        /// <param name="connectionHandle">connection handle that identifies the connection to the source database</param>
        void BuildFittingSessions(ConnectionHandle connectionHandle);

        /// <summary>
        /// Creates the client data.
        /// </summary>
        /// <param name="clientData">Structure that will be used to create the client data.</param>
        /// <returns>Database information structure.</returns>
        ClientData CreateClientData(ClientData clientData);

        /// <summary>
        /// Gets the client profile.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>The client profile of the specified session</returns>
        DataProviderItem GetClientProfile(ISessionId sessionId);

        /// <summary>
        /// Gets the FastView from the session.
        /// </summary>
        /// <param name="sessionId">The sesssion to get the FastView from.</param>
        /// <returns>an IOasFastView object containing the fastview data,or null if no fastview was available</returns>
        IOasFastViewData GetFastView(ISessionId sessionId);

        /// <summary>
        /// Gets the latest client profile session id.
        /// </summary>
        ISessionId LatestClientProfileSessionId { get; }

        /// <summary>
        /// Gets the selection.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="side">Left or right.</param>
        /// <returns>The selection of the specified session</returns>
        DataProviderItem GetSelection(ISessionId sessionId, StrictSide side);

        /// <summary>
        /// Gets the fitting.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="side">Left or right.</param>
        /// <returns>The fitting of the specified session</returns>
        DataProviderItem GetFitting(ISessionId sessionId, StrictSide side);

        /// <summary>
        /// Gets the remote control.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>The remote control of the specified session</returns>
        DataProviderItem GetRemoteControl(ISessionId sessionId);

        /// <summary>
        /// Gets all instrument loggings.
        /// </summary>
        /// <param name="connectionHandle">connection handle that identifies the connection to the source database</param>
        /// <returns>List of instrument data stored in the database</returns>
        IList<IDataProviderItem> GetAllInstrumentLoggings(ConnectionHandle connectionHandle);

        /// <summary>
        /// Returns all existing In-Situ RECD measurements.
        /// </summary>
        /// <param name="connectionHandle">connection handle that identifies the connection to the source database.</param>
        /// <returns>List of In-Situ RECD measurements stored in the database.</returns>
        IList<IDataProviderItem> GetAllInSituRECDMeasurementData(ConnectionHandle connectionHandle);

        /// <summary>
        /// Adds the In-Situ RECD measurement to the database.
        /// </summary>
        /// <param name="data">Structure containing the data to be written to the database.</param>
        void AddInSituRECDMeasurementData(DataProviderItem data);

        /// <summary>
        /// Gets the initial data item that kicked off fitting.
        /// </summary>
        DataItemId? GetInitialDataItemType { get; }

        /// <summary>
        /// Sets the active session. Subsequent data setting and getting will operate on 
        /// and in the context of this session, until the next <see cref="INoah4DAO.SetActiveSession "/> call.
        /// </summary>
        /// <param name="sessionId">The id of the session to activate.</param>
        bool SetActiveSession(ISessionId sessionId);

        /// <summary>
        /// Saves the client profile.
        /// Each profile save the client profile to the database.
        /// </summary>
        /// <param name="data">Structure containing the data to be written to the database.</param>
        /// <param name="audiogramData">Structure containing the audiogram data that accompanies this client profile.
        /// Can be null if no audiogram is associated with this client profile.</param>
        /// <param name="fastView">contains the fastview data</param>
        void SaveClientProfile(DataProviderItem data, AudiogramData audiogramData, IOasFastViewData fastView);

        /// <summary>
        /// Saves the selection.
        /// </summary>
        /// <param name="data">The selection data to be written to the database.</param>
        /// <param name="side">The side (left or right).</param>
        /// <param name="instrumentSummary">The instrument summary for the selected instrument.</param>
        /// <param name="audiogramData">Structure containing the audiogram data that accompanies this client profile.
        /// It can be null if no audiogram is associated with this client profile.</param>
        /// <param name="fastView">contains the fastview data</param>
        /// <param name="updateTime">To be stored with this selection.</param>
        void SaveSelection(DataProviderItem data, StrictSide side, IInstrumentSummary instrumentSummary,
                           AudiogramData audiogramData, IOasFastViewData fastView, DateTime updateTime);

        /// <summary>
        /// Saves the fitting.
        /// </summary>
        /// <param name="data">The fitting data to be written to the database.</param>
        /// <param name="side">The side (left or right).</param>
        /// <param name="audiogramData">Structure containing the audiogram data that accompanies this client profile.
        /// Can be null if no audiogram is associated with this client profile.</param>
        /// <param name="fastView">contains the fastview data</param>
        void SaveFitting(DataProviderItem data, StrictSide side, AudiogramData audiogramData, IOasFastViewData fastView);

        /// <summary>
        /// Adds a session i.e. a new row to the session view.
        /// The new session will become the active session of <see cref="INoah4DAO"/>.
        /// </summary>
        /// <param name="sessionData">Structure containing the data about the newly created session.</param>
        /// <returns>The session id of the newly created session.</returns>
        ISessionId AddSession(ISessionData sessionData);

        /// <summary>
        /// Saves the remote control.
        /// </summary>
        /// <param name="data">The remote control data to be written to the database</param>
        /// <param name="externalDeviceSummary">Information about the remote control</param>
        /// <param name="fastView">contains the fastview data</param>
        void SaveRemoteControl(DataProviderItem data,
                               IExternalDeviceSummary externalDeviceSummary, IOasFastViewData fastView);

        /// <summary>
        /// Saves the instrument logging data.
        /// </summary>
        /// <param name="data">Contains the instrument data to be written to the database.</param>
        /// <param name="fastView">contains the fastview data</param>
        void SaveInstrumentLogging(DataProviderItem data, IOasFastViewData fastView);

        /// <summary>
        /// Disconnects the reply.
        /// </summary>
        /// <param name="accept">true if OasDataProvider acspects being disconnected.</param>
        /// <remarks>When the OasDataProvider receives this call from the plugin, it has to fork out the event handling code into another thread, that is independent from the OasDataProvider's thread.</remarks>
        void DisconnectRequestReply(bool accept);

        /// <summary>
        /// Switches the patient request reply.
        /// </summary>
        /// <param name="accept">true if the patient request is accepted</param>
        void SwitchPatientRequestReply(bool accept);

        /// <summary>
        /// Closes this connection.
        /// </summary>
        void Close();

        /// <summary>
        /// Occurs when an audiogram was added.
        /// </summary>
        event EventHandler AudiogramAdded;

        /// <summary>
        /// Occurs when an audiogram was removed.
        /// </summary>
        /// <remarks>
        /// In the initial implementation there will be no audiogram removal.
        /// </remarks>
        event EventHandler AudiogramRemoved;

        /// <summary>
        /// Occurs when the client information was updated.
        /// </summary>
        event EventHandler ClientUpdated;

        /// <summary>
        /// Occurs when a session was removed
        /// </summary>
        event EventHandler<SessionEventArgs> SessionRemoved;

        /// <summary>
        /// Occurs when Phoenix asks to disconnect
        /// </summary>
        event EventHandler DisconnectRequest;

        /// <summary>
        /// Occurs when Phoenix asks to switch patient
        /// </summary>
        event EventHandler SwitchPatientRequest;

        /// <summary>
        /// Occurs when switch client complete
        /// </summary>
        event EventHandler<bool> SwitchPatientComplete;

        /// <summary>
        /// Retrieves the module server interface.
        /// In Oasis 1.x this could have been used for ModuleTimeout event.
        /// </summary>
        /// <returns>An object implementing either the INoahModuleServer or IM3ModuleServer interface, or null.</returns>
        object RetrieveModuleServerInterface();

        /// <summary>
        /// Determines whether fast view is available for this database.
        /// </summary>
        bool IsFastViewAvailable();

        /// <summary>
        /// Gets the maximum size of a fastview blob.  1024*16 should be adequate; and lots smaller than what it used to be (1024*1024)
        /// </summary>
        int MaxFastViewSize { get; }

        /// <summary>
        /// Determines whether mobile alias names are available for this database.
        /// </summary>
        bool IsMobileAliasNamesAvailable();

        /// <summary>
        /// Resets selection when user or details are changed outside of Phoenix.
        /// </summary>
        /// <param name="side">The side.</param>       
        /// <param name="updateTime">To be stored with this selection.</param>
        void ResetSelection(StrictSide side, DateTime updateTime);

        /// <summary>
        /// Determines whether [last selection is from different module].
        /// </summary>
        /// <returns>True if the last selection comes from a different module, false otherwise.</returns>
        bool IsLastSelectionFromDifferentModule();
    }
}
