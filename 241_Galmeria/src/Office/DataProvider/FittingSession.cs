/*
 * Holds a working copy of one client's active fitting session and saves it through the data
 * accessor only when it differs from its loaded baseline. LoadActiveSession must run first, since
 * activeSession starts null and ActiveSession, HasNewAudiogram and SaveActiveSession all depend on
 * it. The constructor subscribes to three accessor events and CleanUp removes those handlers. The
 * handlers reset the active session when it is removed elsewhere, and re-raise new-audiogram and
 * client-update notices carrying the serialized connection key as their source.
 */
namespace Galmeria.Office.DataProvider
{
    using System;
    using Galmeria.Phoenix.BusinessLogic.OasDataProvider;

    internal class FittingSession : IFittingSession
    {
        private readonly IDataAccessor dataAccessor;
        /// <summary>
        /// Working copy of the session. Its BaseSessionData holds the state last loaded or saved,
        /// which SaveActiveSession compares against.
        /// </summary>
        private SessionData activeSession;

        public FittingSession(IDataAccessor dataAccessor, IClientDataReadOnly clientDataReadOnly)
        {
            this.dataAccessor = dataAccessor;
            ClientData = clientDataReadOnly;
            this.dataAccessor.NewAudiogram += DataAccessorNewAudiogram;
            this.dataAccessor.SessionRemoved += DataAccessorSessionRemoved;
            this.dataAccessor.ClientUpdated += DataAccessorClientUpdated;
        }

        public void CleanUp()
        {
            this.dataAccessor.NewAudiogram -= DataAccessorNewAudiogram;
            this.dataAccessor.SessionRemoved -= DataAccessorSessionRemoved;
            this.dataAccessor.ClientUpdated -= DataAccessorClientUpdated;
        }

        public bool IsSessionPreselectedByOfficeSystem
        {
            get { return this.dataAccessor.IsSessionPreselectedByOfficeSystem; }
        }

        public ISessionData ActiveSession
        {
            get { return this.activeSession; }
        }

        public IClientDataReadOnly ClientData { get; private set; }

        public event EventHandler<OasEventArgs<string>> NewAudiogram;

        public event EventHandler<OasEventArgs<string>> ClientDataChanged;

        /// <summary>
        /// Returns false when there is no stored audiogram or no loaded session, and true when the
        /// session has no audiogram. Otherwise it returns true only when DataToolbox.Compare places
        /// the session's creation date before the latest audiogram's.
        /// </summary>
        public bool HasNewAudiogram()
        {
            IAudiogramData latest = dataAccessor.LoadLatestAudiogram(ClientData.ClientId);
            if (latest == null || activeSession == null)
            {
                return false;
            }
            if (activeSession.AudiogramData == null)
            {
                return true;
            }
            return DataToolbox.Compare(activeSession.SessionSummary.CreationDate, latest.CreationDate) < 0;
        }

        public void LoadActiveSession()
        {
            try
            {
                // Three outcomes: no active id gives a fresh empty session; a stored session from
                // this connection's module is loaded and cloned; a stored session from another
                // module is ignored and a fresh session is created instead.
                ISessionId activeSessionId = this.dataAccessor.GetActiveSessionId(ClientData.ClientId);
                if (activeSessionId == null)
                {
                    this.activeSession =
                        (SessionData)this.dataAccessor.CreateSessionData(ClientData.ClientId, null);
                }
                else
                {
                    var sessionData = this.dataAccessor.LoadSessionData(
                        this.ClientData.ClientId,
                        activeSessionId);
                    DataToolbox.ValidateSessionData(sessionData);
                    if (sessionData.SessionSummary.ModuleId == dataAccessor.ConnectionKey.ModuleId)
                    {
                        // Edits go to the clone while the loaded original becomes its baseline, so
                        // SaveActiveSession can tell whether anything changed.
                        this.activeSession = (SessionData)sessionData.Clone();
                        activeSession.BaseSessionData = sessionData;
                    }
                    else
                    {
                        this.activeSession =
                            (SessionData)this.dataAccessor.CreateSessionData(ClientData.ClientId, null);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        public IAudiogramData LoadLatestAudiogram()
        {
            try
            {
                return this.dataAccessor.LoadLatestAudiogram(ClientData.ClientId);
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        public IAudiogramData GetAudiogram(int officeAudiogramId)
        {
            try
            {
                return this.dataAccessor.GetAudiogram(officeAudiogramId);
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        public void SaveNewAudiogram(IAudiogramData newAudiogramData)
        {
            try
            {
                if (newAudiogramData == null)
                {
                    throw new ArgumentException("Null audiogram is not accepted");
                }
                // The audiogram is saved inside a new session of its own with module id 0; the
                // active session is not touched by this call.
                var baseSessionData = this.dataAccessor.CreateSessionData(ClientData.ClientId, null);
                DataToolbox.MarkAsNew(newAudiogramData);
                baseSessionData.AudiogramData = newAudiogramData;
                baseSessionData.AudiogramData.ModuleId = 0;
                DataToolbox.UpdateCreationDateForNewItems(baseSessionData);
                dataAccessor.SaveSessionData(ClientData.ClientId, baseSessionData);
                // Raised only after the save succeeded; if saving throws, no event is raised.
                OnNewAudiogram();
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        public void SaveActiveSession()
        {
            try
            {
                // Skips the save when the working copy equals its baseline. A freshly created
                // session has a null baseline, which never compares equal, so it is always saved.
                if (activeSession != null && !activeSession.Equals(activeSession.BaseSessionData))
                {
                    // Gives the session a fresh negative id so IsNew reports it as unsaved, and
                    // marks its dependent items new before dates are set and consistency is
                    // checked.
                    this.activeSession.MarkAsNew();
                    DataToolbox.MarkAsNewDependentItems(this.activeSession);
                    DataToolbox.UpdateCreationDateForNewItems(this.activeSession);
                    DataToolbox.CheckSessionDataConsistency(this.activeSession, dataAccessor.ConnectionKey);
                    this.dataAccessor.SaveSessionData(this.ClientData.ClientId, this.activeSession);
                    // The old baseline is cleared first because DeepCopy also copies
                    // BaseSessionData; without this, the new baseline would carry the whole
                    // previous chain of baselines.
                    this.activeSession.BaseSessionData = null;
                    this.activeSession.BaseSessionData = this.activeSession.DeepCopy();
                    // Records the saved session as the client's active one, so a later
                    // LoadActiveSession finds it.
                    dataAccessor.SetActiveSessionId(this.ClientData.ClientId, activeSession.SessionSummary.SessionId);
                }
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        public IRemData LoadLatestRemData()
        {
            return this.dataAccessor.LoadLatestRemData(this.ClientData.ClientId);
        }

        public IRemData LoadLatestRemDataByModuleId(int moduleId)
        {
            return this.dataAccessor.LoadLatestRemDataByModuleId(this.ClientData.ClientId, moduleId);
        }

        private void DataAccessorNewAudiogram(object sender, EventArgs e)
        {
            OnNewAudiogram();
        }

        private void OnNewAudiogram()
        {
            if (NewAudiogram != null)
            {
                // The event payload is the serialized connection key, identifying which connection
                // raised it.
                string source = Helper.Serialize(dataAccessor.ConnectionKey);
                NewAudiogram(this, new OasEventArgs<string>(source));
            }
        }

        private void DataAccessorSessionRemoved(object sender, SessionEventArgs e)
        {
            // Reacts only when the removed session is the active one: the stored active id is
            // cleared, and work continues on a fresh empty session.
            if (e.SessionId != null && activeSession != null && activeSession.SessionSummary.SessionId.Equals(e.SessionId))
            {
                dataAccessor.SetActiveSessionId(ClientData.ClientId, null);
                activeSession = (SessionData)dataAccessor.CreateSessionData(ClientData.ClientId, null);
            }
        }

        private void DataAccessorClientUpdated(object sender, ClientEventArgs e)
        {
            if (ClientDataChanged != null)
            {
                string source = Helper.Serialize(dataAccessor.ConnectionKey);
                ClientDataChanged(this, new OasEventArgs<string>(source));
            }
        }
    }
}
