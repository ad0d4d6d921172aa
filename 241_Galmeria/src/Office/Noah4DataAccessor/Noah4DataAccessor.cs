/*
 * Adapts a data source that serves one patient and one user to IDataAccessor by passing almost
 * every read and write to a Noah4DAO created in Init. Callers must call Configure once with a key
 * whose Provider is Noah4, then call Init; members that call ThrowIfNotInitialized fail until Init
 * succeeds, and Reset disposes the DAO so Init can run again. Init copies the DAO's patient, user
 * and first session into fields and subscribes to the DAO's events. The handlers re-raise those
 * events from this object, adding the connection key or the active client or session. Client and
 * session calls accept only the one active client and session ids bound to this ConnectionHandle.
 * The cached client data and the lazily created module manager are shared state that Reset and DAO
 * events clear.
 */
namespace Galmeria.Office.Noah4DataAccessor
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Globalization;
  using System.Linq;

  using Galmeria.Office.DataProvider;
  using Galmeria.Office.Noah4;
  using Galmeria.Phoenix.ModuleApi;
  using Galmeria.Phoenix.BusinessLogic.Office;

  using Galmeria.Phoenix.ApplicationService.LoggingService;
  using IUser = Galmeria.Office.DataProvider.IUser;

  /// <summary>
  /// Data accessor implementing the IDataAccessor interface for Noah4.
  /// </summary>
  [ExcludeFromCodeCoverage]
  [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = $"Not a concern for the Noah4DataAccessor.")]
  public sealed class Noah4DataAccessor : IDataAccessor, ILoggable
  {
    /// <summary>
    /// Passed to every new Noah4DAO in Init, so a fresh DAO can be built after Reset.
    /// </summary>
    private readonly IModuleApiFactory moduleApiFactory;
    /// <summary>
    /// Assigned by Init and set to null by Reset; most members use it without a null check, so they
    /// need a prior Init.
    /// </summary>
    private Noah4DAO noah4DAO;
    /// <summary>
    /// Starts as the DAO's InitialSessionId and changes only through SetActiveSessionId; null means
    /// there is no fitting session, so HasFittingSessions returns false.
    /// </summary>
    private ISessionId activeSessionId;
    /// <summary>
    /// The only client this accessor serves; every client check compares against it with Equals.
    /// </summary>
    private IClientId activeClientId;
    /// <summary>
    /// Cache filled by the first LoadClientData; Reset and Noah4ClientUpdated clear it so the next
    /// load rebuilds it from the DAO.
    /// </summary>
    private IClientData currentClientData;
    /// <summary>
    /// Created on first use under lockObj and disposed under the same lock in Reset.
    /// </summary>
    private Noah4ModuleManager moduleManager;

    /// <summary>
    /// Only stores dependencies; no connection exists until Configure and Init run. logging may be
    /// null.
    /// </summary>
    public Noah4DataAccessor(IModuleApiFactory moduleApiFactory, ILogging logging = null)
    {
      this.moduleApiFactory = moduleApiFactory;
      this.Logging = logging;
    }

    public ILogging Logging { get; }

    /// <summary>
    /// Has no default handler, so OnSwitchPatientRequest raises it with a null-conditional invoke.
    /// </summary>
    public event EventHandler<ConnectionKeyEventArgs> SwitchPatientRequest;

    public event EventHandler<bool> SwitchPatientComplete;

    /// <summary>
    /// The empty default handler can't be removed by subscribers, so the delegate is never null.
    /// </summary>
    public event EventHandler NewAudiogram = (s, a) => { };

    public event EventHandler<ClientEventArgs> ClientUpdated = (s, a) => { };

    /// <summary>
    /// Noah4SessionRemoved raises this without a null check, which works only because of the empty
    /// default handler.
    /// </summary>
    public event EventHandler<SessionEventArgs> SessionRemoved = (s, a) => { };

    public event EventHandler<ConnectionKeyEventArgs> DisconnectRequest = (s, a) => { };

    /// <summary>
    /// Guards creation and disposal of moduleManager, which GetOrCreateModuleManager and Reset may
    /// run at the same time.
    /// </summary>
    private readonly object lockObj = new();

    #region IDataAccessor Members

    /// <summary>
    /// Validates the key, then stores it; checks run in order: user name, already configured,
    /// provider. Example: a second call with a valid key throws InvalidOperationException because
    /// ConnectionHandle is already set.
    /// </summary>
    public void Configure(ConnectionKey connectionKey, ConnectionHandle connectionHandle)
    {
      if (string.IsNullOrEmpty(connectionKey.UserName))
      {
        this.Log().Error("Configure: User name missing in connection key");
        throw new ArgumentException("User name missing in connection key.");
      }

      // A non-null ConnectionHandle serves as the "configured" flag.
      if (this.ConnectionHandle != null)
      {
        this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Data accessor already configured."));
        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                                                          "Data accessor already configured."));
      }

      if (connectionKey.Provider != DataProviderId.Noah4)
      {
        this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Wrong data provider: {0}", connectionKey.Provider));
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                                                  "Wrong data provider: {0}",
                                                  connectionKey.Provider));
      }

      // Both values are stored only after every check passes, so a failed Configure leaves the
      // accessor unconfigured.
      this.ConnectionKey = connectionKey;
      this.ConnectionHandle = connectionHandle;
    }

    public ConnectionHandle ConnectionHandle { get; private set; }

    public ConnectionKey ConnectionKey { get; private set; }

    public bool IsClientReadOnly => false;

    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Reports failures through the returned status instead of throwing. There are two paths:
    /// registering as a print handler, or connecting the module and loading its sessions.
    /// </summary>
    public OasConnectionStatus Init()
    {
      if (this.ConnectionHandle == null)
      {
        this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Data accessor not configured."));
        return OasConnectionStatus.InvalidConnectionKey;
      }

      if (this.IsInitialized)
      {
        this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Noah4 data accessor already initialized."));
        return OasConnectionStatus.ModuleAlreadyRunning;
      }

      // A new DAO is made on every Init. If InitModule later fails, this field keeps the DAO but
      // IsInitialized stays false.
      this.noah4DAO = new Noah4DAO(moduleApiFactory, Logging);

      var connectionString = NoahConnectionString.DeserializeFrom(ConnectionKey.ConnectionString);

      // The print path only registers the handler. It builds no sessions and leaves
      // activeSessionId and IsSessionPreselectedByOfficeSystem unchanged.
      if (connectionString.RegisterAsNoahPrint)
      {
        noah4DAO.InitPrintHandlerForModule(ConnectionKey.ModuleId);
      }
      else
      {
        // Any status other than ModuleConnected is returned as is, before any event is subscribed.
        var oasStatus = this.noah4DAO.InitModule(ConnectionKey.ModuleId);
        if (oasStatus != OasConnectionStatus.ModuleConnected)
        {
          this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Could not connect to Noah4."));
          return oasStatus;
        }

        // BuildFittingSessions runs before InitialSessionId is read; the `as` cast on the next
        // call turns an id that isn't a SessionId into null.
        this.noah4DAO.BuildFittingSessions(this.ConnectionHandle);
        this.activeSessionId = this.noah4DAO.InitialSessionId;
        // True when the DAO reports an initial data item type.
        this.IsSessionPreselectedByOfficeSystem = noah4DAO.GetInitialDataItemType != null;

        this.noah4DAO.SetActiveSession(this.activeSessionId as SessionId);
      }

      // The client id and the user's Id both come from the DAO's PatientId, paired with this
      // ConnectionHandle.
      this.activeClientId = new ClientId(this.noah4DAO.PatientId, this.ConnectionHandle);
      this.ActiveUser = new User(this.ConnectionHandle,
                                 this.noah4DAO.UserName,
                                 string.Empty,
                                 ConnectionKey.ModuleId)
      {
        Id = this.noah4DAO.PatientId,
        Data = this.noah4DAO.UserData,
      };

      // Subscribed only after a successful connect; Reset removes the same seven handlers.
      this.noah4DAO.DisconnectRequest += this.OnDisconnectRequest;
      this.noah4DAO.SwitchPatientRequest += this.OnSwitchPatientRequest;
      this.noah4DAO.AudiogramAdded += Noah4AudiogramAdded;
      this.noah4DAO.AudiogramRemoved += Noah4AudiogramRemoved;
      this.noah4DAO.SessionRemoved += Noah4SessionRemoved;
      this.noah4DAO.ClientUpdated += Noah4ClientUpdated;
      this.noah4DAO.SwitchPatientComplete += OnSwitchPatientComplete;

      // Set last, so every early return leaves the accessor uninitialized.
      this.IsInitialized = true;
      return OasConnectionStatus.ModuleConnected;
    }

    /// <summary>
    /// Re-raises the DAO request with this accessor as sender and its ConnectionKey attached; the
    /// answer comes back through DisconnectRequestReply.
    /// </summary>
    private void OnDisconnectRequest(object sender, EventArgs e)
    {
      DisconnectRequest?.Invoke(this, new ConnectionKeyEventArgs { ConnectionKey = ConnectionKey });
    }

    /// <summary>
    /// Forwarded like the disconnect request; the answer comes back through
    /// SwitchPatientRequestReply.
    /// </summary>
    private void OnSwitchPatientRequest(object sender, EventArgs e)
    {
      SwitchPatientRequest?.Invoke(this, new ConnectionKeyEventArgs { ConnectionKey = ConnectionKey });
    }

    /// <summary>
    /// Passes the DAO's shouldSwitch flag through unchanged.
    /// </summary>
    private void OnSwitchPatientComplete(object sender, bool shouldSwitch)
    {
      SwitchPatientComplete?.Invoke(this, shouldSwitch);
    }

    /// <summary>
    /// Handlers are removed before the DAO is disposed, so no DAO event reaches this object after
    /// teardown. ConnectionKey and ConnectionHandle are kept, so Init can run again without
    /// Configure, and a second Configure still throws.
    /// </summary>
    public void Reset()
    {
      this.noah4DAO.DisconnectRequest -= this.OnDisconnectRequest;
      this.noah4DAO.SwitchPatientRequest -= this.OnSwitchPatientRequest;
      this.noah4DAO.SwitchPatientComplete -= OnSwitchPatientComplete;
      this.noah4DAO.AudiogramAdded -= Noah4AudiogramAdded;
      this.noah4DAO.AudiogramRemoved -= Noah4AudiogramRemoved;
      this.noah4DAO.SessionRemoved -= Noah4SessionRemoved;
      this.noah4DAO.ClientUpdated -= Noah4ClientUpdated;

      this.noah4DAO.Dispose();
      // Disposed under lockObj, so GetOrCreateModuleManager can't hand out the manager while it is
      // being disposed.
      lock (this.lockObj)
      {
        this.moduleManager?.Dispose();
        this.moduleManager = null;
      }

      // activeSessionId is not cleared here; Init sets a new session id. Client data is rebuilt
      // on the next LoadClientData.
      this.currentClientData = null;
      this.noah4DAO = null;
      this.ActiveUser = null;
      this.IsInitialized = false;
    }

    /// <summary>
    /// Passes the caller's answer to a DisconnectRequest back to the DAO.
    /// </summary>
    public void DisconnectRequestReply(bool accept)
    {
      this.noah4DAO.DisconnectRequestReply(accept);
    }

    /// <summary>
    /// Passes the caller's answer to a SwitchPatientRequest back to the DAO.
    /// </summary>
    public void SwitchPatientRequestReply(bool accept)
    {
      this.noah4DAO.SwitchPatientRequestReply(accept);
    }

    #endregion

    #region Users

    public IUser ActiveUser { get; private set; }

    /// <summary>
    /// There is one user. A matching id returns the cached user. Any other id refreshes
    /// ActiveUser.Data from the DAO and still returns ActiveUser, or throws when the DAO has no
    /// user data.
    /// </summary>
    public IUser LoadUser(IUserId userId)
    {
      this.ThrowIfNotInitialized();
      if (this.ActiveUser.UserId.Equals(userId))
      {
        return this.ActiveUser;
      }
      else
      {
        if (this.noah4DAO.UserData == null)
        {
          throw new OasDataProviderException("Unable to read user data from Noah interface.");
        }

        this.ActiveUser.Data = this.noah4DAO.UserData;
        return this.ActiveUser;
      }

    }

    /// <summary>
    /// Always a one-element list holding the active user's id.
    /// </summary>
    public IList<IUserId> LoadUserIds()
    {
      this.ThrowIfNotInitialized();
      return new List<IUserId>
             {
               ActiveUser.UserId,
             };
    }

    /// <summary>
    /// Only the active user can be saved. The data is written, then read back from the DAO, so the
    /// returned user holds what the DAO stored.
    /// </summary>
    public IUser SaveUser(IUser user)
    {
      this.ThrowIfNotInitialized();
      if (this.ActiveUser == null)
      {
        throw new OasDataProviderException("There is no active user yet.");
      }

      if (!user.UserId.Equals(this.ActiveUser.UserId))
      {
        throw new ArgumentException("User cannot be saved because is not the active user.");
      }

      this.noah4DAO.SaveUserData(user.Data);
      this.ActiveUser.Data = this.noah4DAO.UserData;
      return this.ActiveUser;
    }

    #endregion Users

    #region Clients

    public bool IsClientManagementSupported => true;

    /// <summary>
    /// The client set is fixed to the patient the DAO supplied at Init.
    /// </summary>
    public IClientData CreateClient()
    {
      throw new NotSupportedException("Creating clients is not supported");
    }

    public IClientId GetActiveClientId()
    {
      this.ThrowIfNotInitialized();
      return this.activeClientId;
    }

    /// <summary>
    /// Works only as a check: the same id is accepted and changes nothing, and any other id throws.
    /// </summary>
    public void SetActiveClientId(IClientId clientId)
    {
      this.ThrowIfNotInitialized();
      if (!this.activeClientId.Equals(clientId))
      {
        throw new InvalidOperationException("It's not possible to change an active client");
      }
    }

    /// <summary>
    /// Always a single entry: the active client.
    /// </summary>
    public IList<IClientId> LoadClientIds()
    {
      this.ThrowIfNotInitialized();
      var clients = new List<IClientId>();
      clients.Add(this.activeClientId);
      return clients;
    }

    /// <summary>
    /// Returns the full client data as the summary, so LoadClientData's checks and caching apply.
    /// </summary>
    public IClientSummary LoadClientSummary(IClientId clientId)
    {
      return LoadClientData(clientId);
    }

    /// <summary>
    /// The first call builds client data from a template that carries the active id and caches it.
    /// Each call returns a Clone, so changes the caller makes never reach the cache. Example: two
    /// calls yield two distinct copies of one cached object.
    /// </summary>
    public IClientData LoadClientData(IClientId clientId)
    {
      this.ThrowIfNotInitialized();
      if (!this.activeClientId.Equals(clientId))
      {
        this.Log().Error(string.Format(CultureInfo.InvariantCulture, "It's not possible to deal with any clients other than the active one"));
        throw new InvalidOperationException("It's not possible to deal with any clients other than the active one");
      }

      if (this.currentClientData == null)
      {
        var templateClientData = new ClientData(this, this.ConnectionHandle) { Id = this.activeClientId.Id };
        currentClientData = this.noah4DAO.CreateClientData(templateClientData);
      }

      return this.currentClientData.Clone();
    }

    /// <summary>
    /// Does nothing; the client cache is cleared only by Reset and Noah4ClientUpdated.
    /// </summary>
    public void CleanUpAfterClient(IClientId clientId)
    {
    }

    public void RemoveClient(IClientId clientId)
    {
      throw new NotSupportedException("Removing clients is not supported");
    }

    public void RemoveClients(IList<IClientId> clientIds)
    {
      throw new NotSupportedException("Removing clients is not supported");
    }

    public IClientData SaveClientData(IClientData clientData)
    {
      throw new NotSupportedException("Changing clients is not supported");
    }

    /// <summary>
    /// Returns null when the DAO has no profile session or its id is not a SessionId. Otherwise it
    /// returns LoadSessionData, which can itself be null when that session has no audiogram.
    /// </summary>
    public ISessionData LoadLatestClientProfile(IClientId clientId, int? formatVersion = null)
    {
      this.ThrowIfNotInitialized();
      this.CheckClientId(clientId);

      var profileSessionId = this.noah4DAO.LatestClientProfileSessionId as SessionId;

      if (profileSessionId == null)
      {
        return null;
      }

      return this.LoadSessionData(clientId, profileSessionId);
    }

    #endregion Clients

    #region Sessions

    public bool IsSessionManagementSupported => true;

    /// <summary>
    /// Builds an unsaved session stamped with the local time and this module id; nothing reaches
    /// the DAO until SaveSessionData. The base session is cloned, and clientId is not checked.
    /// </summary>
    public ISessionData CreateSessionData(IClientId clientId, ISessionData baseSession)
    {
      this.ThrowIfNotInitialized();

      var sessionSummary = new DataProviderSessionSummary
                           {
                             CreationDate = DateTime.Now,
                             ModuleId = this.ConnectionKey.ModuleId,
                           };

      var sessionData = new SessionData(this.ConnectionHandle, sessionSummary);

      if (baseSession != null)
      {
        sessionData.BaseSessionData = baseSession.Clone();
      }

      return sessionData;
    }

    /// <summary>
    /// May return null when no fitting session is active.
    /// </summary>
    public ISessionId GetActiveSessionId(IClientId clientId)
    {
      this.ThrowIfNotInitialized();
      this.CheckClientId(clientId);

      return this.activeSessionId;
    }

    /// <summary>
    /// A null id clears the local selection without telling the DAO, and an equal id changes
    /// nothing. A different id is adopted only if the DAO's SetActiveSession returns true;
    /// otherwise the old id stays. An id that isn't a SessionId reaches the DAO as null.
    /// </summary>
    public void SetActiveSessionId(IClientId clientId, ISessionId sessionId)
    {
      this.ThrowIfNotInitialized();
      this.CheckClientId(clientId);

      if (sessionId == null)
      {
        this.activeSessionId = null;
      }
      else if (!sessionId.Equals(this.activeSessionId))
      {
        var newSessionId = sessionId as SessionId;

        if (this.noah4DAO.SetActiveSession(newSessionId))
        {
          this.activeSessionId = newSessionId;
        }
      }
    }

    /// <summary>
    /// Returns every DAO session id; clientId is not checked here.
    /// </summary>
    public IList<ISessionId> LoadSessionIds(IClientId clientId)
    {
      this.ThrowIfNotInitialized();
      return (noah4DAO.GetSessionIds()).Cast<ISessionId>().ToList();
    }

    /// <summary>
    /// Returns null when the DAO gives no audiogram for the session, even if other items exist.
    /// Otherwise it collects the audiogram, client profile, remote control and per-side selection
    /// and fitting items into a new SessionData.
    /// </summary>
    public ISessionData LoadSessionData(IClientId clientId, ISessionId iSessionId)
    {
      this.ThrowIfNotInitialized();
      this.CheckClientId(clientId);
      this.CheckSessionId(iSessionId);
      // CheckSessionId has already ensured this is a SessionId, so the cast holds.
      var sessionId = (SessionId)iSessionId;
      // LoadSessionSummary always builds a DataProviderSessionSummary, so this cast holds.
      var noahSessionSummary = (DataProviderSessionSummary)this.LoadSessionSummary(clientId, sessionId);

      var leggedSessionData = new SessionData(this.ConnectionHandle, noahSessionSummary)
                              {
                                Id = sessionId.Id,
                                ActionGuid = sessionId.ActionGuid,
                                ActionId = sessionId.ActionId,
                              };

      var audiogramData = noah4DAO.GetAudiogram(sessionId);

      if (audiogramData == null)
      {
        return null;
      }

      // The audiogram is attached only when it holds values; its date is set on the summary here,
      // but the session date overwrites it below.
      if (audiogramData.Audiogram.HasAny)
      {
        leggedSessionData.AudiogramData = audiogramData;
        noahSessionSummary.CreationDate = leggedSessionData.AudiogramData.CreationDate;
      }

      var clientProfileItem = this.noah4DAO.GetClientProfile(sessionId);
      if (clientProfileItem != null)
      {
        leggedSessionData.SetItem(clientProfileItem);
      }

      var remoteControlItem = this.noah4DAO.GetRemoteControl(sessionId);

      if (remoteControlItem != null)
      {
        leggedSessionData.SetItem(remoteControlItem);
      }

      // A selection is added only when its Data is non-empty, a fitting whenever it is non-null;
      // sides with neither stay empty.
      foreach (StrictSide side in StrictSide.Sides)
      {
        var selectionDataItem = this.noah4DAO.GetSelection(sessionId, side);

        if (!string.IsNullOrEmpty(selectionDataItem?.Data))
        {
          leggedSessionData.SetItem(side, selectionDataItem);
        }

        var fittingDataItem = this.noah4DAO.GetFitting(sessionId, side);

        if (fittingDataItem != null)
        {
          leggedSessionData.SetItem(side, fittingDataItem);
        }
      }

      // The returned summary ends up with the DAO's session date, whatever audiogram date was set
      // above.
      noahSessionSummary.CreationDate = this.noah4DAO.GetSessionDate(sessionId);
      return leggedSessionData;
    }

    /// <summary>
    /// Reads the module id, date and per-side instrument summaries from the DAO; Description is
    /// always empty, and neither id is validated here.
    /// </summary>
    public IDataProviderSessionSummary LoadSessionSummary(IClientId clientId, ISessionId iSessionId)
    {
      this.ThrowIfNotInitialized();

      int moduleId = this.noah4DAO.GetSessionModuleId(iSessionId);

      var sessionSummary = new DataProviderSessionSummary
                           {
                             CreationDate = this.noah4DAO.GetSessionDate(iSessionId),
                             ModuleId = moduleId,
                             SessionId = iSessionId,
                             Description = string.Empty,
                           };

      foreach (StrictSide side in StrictSide.Sides)
      {
        sessionSummary.SelectedInstruments[side] = this.noah4DAO.GetInstrumentSummary(side, iSessionId);
      }

      return sessionSummary;
    }

    /// <summary>
    /// The "last" fitting session is the active one; returns null when none is active.
    /// </summary>
    public IDataProviderSessionSummary LoadLastFittingSessionSummary(IClientId clientId)
    {
      this.ThrowIfNotInitialized();
      this.CheckClientId(clientId);

      var sessionId = this.GetActiveSessionId(clientId);
      if (sessionId != null)
      {
        return this.LoadSessionSummary(clientId, sessionId);
      }

      return null;
    }

    /// <summary>
    /// True exactly when an active session id is set.
    /// </summary>
    public bool HasFittingSessions(IClientId clientId)
    {
      this.ThrowIfNotInitialized();
      this.CheckClientId(clientId);

      return this.GetActiveSessionId(clientId) != null;
    }

    public void RemoveSessionData(IClientId clientId, ISessionId sessionId)
    {
      throw new NotSupportedException("Removing sessions is not supported");
    }

    /// <summary>
    /// Writes each updated item to the DAO, then adds the session and marks its audiogram active.
    /// fastViewData goes only to the first write and is set to null afterwards. Example: if the
    /// client profile and the left selection both changed, the profile gets the FastView data and
    /// the selection gets null.
    /// </summary>
    public ISessionData SaveSessionData(IClientId clientId, ISessionData iSessionData)
    {
      this.ThrowIfNotInitialized();

      if (iSessionData == null)
      {
        throw new ArgumentNullException("iSessionData", "The session data cannot be null.");
      }

      SessionData sessionData = (SessionData)iSessionData;

      var audiogramData = sessionData.AudiogramData as AudiogramData;
      // A new audiogram is only logged; the save goes on and the audiogram is still passed to the
      // DAO calls below.
      if (audiogramData?.IsNew == true)
      {
        this.Log().Error("Not allowed to store new audiogram data in Noah. Only existing in Noah audiograms (e.g. latest) can be used.");
      }

      IOasFastViewData fastViewData = iSessionData.FastView;

      if (sessionData.HasUpdatedData(DataItemId.ClientProfile))
      {
        var item = sessionData.GetItem(DataItemId.ClientProfile);

        if (item != null)
        {
          this.noah4DAO.SaveClientProfile(item as DataProviderItem, audiogramData, fastViewData);
          fastViewData = null;
        }
      }

      // Once one side's unchanged selection is saved again because the last selection came from
      // another module, every later side is saved again too, without asking the DAO.
      var ignoreFittingSession = false;

      foreach (StrictSide side in StrictSide.Sides)
      {
        var selectionDataItem = sessionData.GetItem(side, DataItemId.SelectionData);
        if (selectionDataItem != null)
        {
          // Any side that has a selection item needs an instrument summary, even if the item
          // didn't change.
          var instrumentSummary = sessionData.SessionSummary.SelectedInstruments[side];

          if (instrumentSummary == null)
          {
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Missing instrument summary for the side: {0}", side));
          }

          if (sessionData.HasUpdatedData(side, DataItemId.SelectionData))
          {
            // A changed selection keeps its own CreationDate; a selection saved again because of
            // the other-module rule takes the session's CreationDate.
            this.noah4DAO.SaveSelection(selectionDataItem as DataProviderItem, side, instrumentSummary, audiogramData, fastViewData, selectionDataItem.CreationDate);
            fastViewData = null;
          }
          else if (ignoreFittingSession || noah4DAO.IsLastSelectionFromDifferentModule())
          {
            this.noah4DAO.SaveSelection(selectionDataItem as DataProviderItem, side, instrumentSummary, audiogramData, fastViewData, sessionData.CreationDate);
            fastViewData = null;
            ignoreFittingSession = true;
          }
        }
        else
        {
          // A side with no selection item is reset in the DAO, dated with the session's creation
          // date.
          this.noah4DAO.ResetSelection(side, sessionData.CreationDate);
        }
      }

      if (sessionData.HasUpdatedData(DataItemId.RemoteControl))
      {
        var item = sessionData.GetItem(DataItemId.RemoteControl);

        if (item != null)
        {
          this.noah4DAO.SaveRemoteControl(item as DataProviderItem,
                                          sessionData.SessionSummary.RemoteControlSummary,
                                          fastViewData);
          fastViewData = null;
        }
      }

      foreach (StrictSide side in StrictSide.Sides)
      {
        if (sessionData.HasUpdatedData(side, DataItemId.FittingData))
        {
          var item = sessionData.GetItem(side, DataItemId.FittingData);

          if (item != null)
          {
            this.noah4DAO.SaveFitting(item as DataProviderItem, side, audiogramData, fastViewData);
            fastViewData = null;
          }
        }
      }

      // The session is added only after all items are written. The DAO's new id is copied into
      // sessionData, and the same object is returned to the caller.
      var createdSessionId = (SessionId)this.noah4DAO.AddSession(sessionData);
      this.noah4DAO.SetActiveAudiogram(audiogramData, createdSessionId);

      sessionData.Id = createdSessionId.Id;
      sessionData.ActionId = createdSessionId.ActionId;
      sessionData.ActionGuid = createdSessionId.ActionGuid;
      return sessionData;
    }

    #endregion Sessions

    #region ILegacyDataAccessor Members

    /// <summary>
    /// Set by Init's non-print path from the DAO's initial data item type.
    /// </summary>
    public bool IsSessionPreselectedByOfficeSystem { get; private set; }

    #endregion

    #region Instrument Loggings

    /// <summary>
    /// Accepts only new DataLogging items whose ConnectionHandle is null or matches this one. A
    /// non-DataProviderItem fails at the cast, and clientId is not checked.
    /// </summary>
    public void AddInstrumentLogging(
      IClientId clientId,
      IDataProviderItem instrumentLoggingData)
    {
      this.ThrowIfNotInitialized();
      var data = (DataProviderItem)instrumentLoggingData;
      if (data.ConnectionHandle != null && this.ConnectionHandle != data.ConnectionHandle)
      {
        throw new InvalidOperationException("Can not deal with data from a different db connection");
      }

      if (instrumentLoggingData.DataId != DataItemId.DataLogging)
      {
        throw new ArgumentOutOfRangeException(
          "instrumentLoggingData",
          instrumentLoggingData.DataId,
          "The data id is not correct.");
      }

      if (!data.IsNew)
      {
        throw new InvalidOperationException("Can not save data which was previously already saved.");
      }

      // The second argument to SaveInstrumentLogging is always null.
      this.noah4DAO.SaveInstrumentLogging(data, null);
    }

    /// <summary>
    /// clientId is not used; the DAO is queried with this ConnectionHandle.
    /// </summary>
    public IList<IDataProviderItem> LoadAllInstrumentLoggings(IClientId clientId)
    {
      this.ThrowIfNotInitialized();

      return this.noah4DAO.GetAllInstrumentLoggings(this.ConnectionHandle);
    }
    #endregion

    #region Audiogram

    /// <summary>
    /// Returns the DAO's latest audiogram; clientId is not used.
    /// </summary>
    public IAudiogramData LoadLatestAudiogram(IClientId clientId)
    {
      this.ThrowIfNotInitialized();

      return this.noah4DAO.LatestAudiogram;
    }

    /// <summary>
    /// Looks up the audiogram by its office id through the DAO.
    /// </summary>
    public IAudiogramData GetAudiogram(int officeAudiogramId)
    {
      this.ThrowIfNotInitialized();

      return this.noah4DAO.GetAudiogram(officeAudiogramId);
    }

    /// <summary>
    /// Returns the DAO's array as is; clientId is not used.
    /// </summary>
    public IAudiogramData[] GetAllAudiograms(IClientId clientId)
    {
      this.ThrowIfNotInitialized();

      var items = this.noah4DAO.GetAudiograms();

      return items;
    }

    /// <summary>
    /// clientId is not used; the DAO returns its latest REM data.
    /// </summary>
    public IRemData LoadLatestRemData(IClientId clientId)
    {
      this.ThrowIfNotInitialized();
      return this.noah4DAO.GetLatestRemData();
    }

    /// <summary>
    /// Asks the DAO for the latest REM data from the given module; clientId is not used.
    /// </summary>
    public IRemData LoadLatestRemDataByModuleId(IClientId clientId, int moduleId)
    {
      this.ThrowIfNotInitialized();
      return this.noah4DAO.GetLatestRemDataByModuleId(moduleId);
    }

    #endregion

    #region Backdoor

    /// <summary>
    /// Returns the DAO's module server interface as an untyped object, or null when no DAO exists.
    /// </summary>
    public object RetrieveOasBackdoor()
    {
      this.ThrowIfNotInitialized();

      object moduleServerInterface = null;

      if (this.noah4DAO != null)
      {
        moduleServerInterface = this.noah4DAO.RetrieveModuleServerInterface();
      }

      return moduleServerInterface;
    }

    #endregion Backdoor

    #region Communication

    public bool IsModuleManagementSupported => true;

    /// <summary>
    /// ModuleManager and ImcAccessor return the same lazily created Noah4ModuleManager.
    /// </summary>
    public IOasModuleManager ModuleManager => this.GetOrCreateModuleManager();

    public IOfficeImcAccessor ImcAccessor => this.GetOrCreateModuleManager();

    /// <summary>
    /// Creates the manager on first use from the DAO's ModuleAPIInstance and returns the same one
    /// until Reset disposes it; it needs noah4DAO to be set.
    /// </summary>
    private Noah4ModuleManager GetOrCreateModuleManager()
    {
      lock (this.lockObj)
      {
        return this.moduleManager ?? (this.moduleManager =
          new Noah4ModuleManager(this.noah4DAO.ModuleAPIInstance, this.Logging));
      }
    }
    #endregion Communication

    #region International Systems

    /// <summary>
    /// Gets a value indicating whether Activity Logging is supported.
    /// </summary>
    public bool IsActivityLoggingSupported { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether Activity Logging is enabled or not.
    /// </summary>
    public bool IsActivityLoggingEnabled { get; set; }

    /// <summary>
    /// Nothing in this class sets it, so it reads zero.
    /// </summary>
    public int GetNumberOfLogEntries { get; private set; }

    /// <summary>
    /// Returns a new empty list on each call; no entries come from the DAO.
    /// </summary>
    public IEnumerable<IActivityLogEntry> LogEntries()
    {
      return new List<IActivityLogEntry>();
    }

    public IEnumerable<IActivityLogEntry> LogEntries(IClientId clientId)
    {
      return new List<IActivityLogEntry>();
    }

    /// <summary>
    /// Returns null and stores nothing.
    /// </summary>
    public IActivityLogEntry WriteLogEntry(IActivityLogEntry logEntry)
    {
      return null;
    }

    /// <summary>
    /// Does not call ThrowIfNotInitialized, so it needs Init to have set noah4DAO.
    /// </summary>
    public IList<IDataProviderItem> LoadAllInSituRECDMeasurementData(IClientId clientId)
    {
      return this.noah4DAO.GetAllInSituRECDMeasurementData(this.ConnectionHandle);
    }

    public void AddInSituRECDMeasurementData(IClientId clientId, IDataProviderItem measurementData)
    {
      // The `as` cast hands the DAO null for any item that isn't a DataProviderItem.
      this.noah4DAO.AddInSituRECDMeasurementData(measurementData as DataProviderItem);
    }
    #endregion

    #region Event Handling

    /// <summary>
    /// Additions and removals both raise NewAudiogram with EventArgs.Empty, so listeners can't tell
    /// which happened.
    /// </summary>
    private void Noah4AudiogramAdded(object o, EventArgs e)
    {
      this.LoadLatestAudiogram(this.GetActiveClientId());
      this.OnNewAudiogram(EventArgs.Empty);
    }

    private void Noah4AudiogramRemoved(object o, EventArgs e)
    {
      this.LoadLatestAudiogram(this.GetActiveClientId());
      this.OnNewAudiogram(EventArgs.Empty);
    }

    /// <summary>
    /// Forwards only the removal of the active session; removals of other sessions are ignored, and
    /// activeSessionId is not cleared.
    /// </summary>
    private void Noah4SessionRemoved(object o, SessionEventArgs e)
    {
      if (e.SessionId.Equals(this.activeSessionId))
      {
        this.SessionRemoved(this, new SessionEventArgs(this.activeSessionId));
      }
    }

    /// <summary>
    /// Clears the cache first, so a listener calling LoadClientData gets data rebuilt from the DAO.
    /// </summary>
    private void Noah4ClientUpdated(object o, EventArgs e)
    {
      this.currentClientData = null;
      this.ClientUpdated?.Invoke(this, new ClientEventArgs(this.activeClientId));
    }

    /// <summary>
    /// Public, so callers outside the DAO handlers can raise NewAudiogram as well.
    /// </summary>
    public void OnNewAudiogram(EventArgs e)
    {
      this.NewAudiogram?.Invoke(this, e);
    }
    #endregion

    /// <summary>
    /// The null-conditional calls let Dispose run on an accessor that never completed Init or that
    /// was Reset.
    /// </summary>
    public void Dispose()
    {
      this.noah4DAO?.Dispose();
      this.moduleManager?.Dispose();
    }

    /// <summary>
    /// Logs before throwing, so each rejected call appears in the log.
    /// </summary>
    private void ThrowIfNotInitialized()
    {
      if (!this.IsInitialized)
      {
        this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Noah4 data accessor not initialized."));
        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Noah4 data accessor not initialized."));
      }
    }

    /// <summary>
    /// Goes through GetActiveClientId, so it also fails when the accessor is not initialized.
    /// </summary>
    private void CheckClientId(IClientId clientId)
    {
      if (!clientId.Equals(this.GetActiveClientId()))
      {
        this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Can not deal with a client from a different db connection"));
        throw new InvalidOperationException("Can not deal with a client from a different db connection");
      }
    }

    /// <summary>
    /// A null id, an id that isn't a SessionId, and a SessionId with another ConnectionHandle all
    /// throw InvalidOperationException.
    /// </summary>
    private void CheckSessionId(ISessionId sessionId)
    {
      if (sessionId == null)
      {
        this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Invalid session id (null)"));
        throw new InvalidOperationException("Invalid session id (null)");
      }

      var s = sessionId as SessionId;
      if (s == null || s.ConnectionHandle != this.ConnectionHandle)
      {
        this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Invalid session id (wrong connection handle)."));
        throw new InvalidOperationException("Invalid session id (wrong connection handle).");
      }
    }

    #region FastView

    /// <summary>
    /// Gets a value indicating whether FastView data is available.
    /// </summary>
    /// <value><c>True</c> if FastView data is available, otherwise <c>false</c>.</value>
    public bool CanProcessFastView => noah4DAO.IsFastViewAvailable();

    /// <summary>
    /// Gets the maximum FastView data size.
    /// </summary>
    /// <value>The maximum FastView data size in bytes.</value>
    public int MaxFastViewSize => noah4DAO.MaxFastViewSize;

    #endregion
    
    #region Technical Service

    /// <summary>
    /// Returns null when the DAO reports that the machine name is unavailable; there is no
    /// initialization check.
    /// </summary>
    public string GetServerMachineName()
    {
      if (noah4DAO.IsServerMachineNameAvailable())
      {
        return noah4DAO.GetNoahServerMachineName();
      }
      return null;
    }

    #endregion
  }
}
