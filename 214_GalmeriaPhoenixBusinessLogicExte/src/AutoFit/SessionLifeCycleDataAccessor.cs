/*
 * Keeps AutoFit lifecycle state in the session's temporary data: the WasAutoFitSessionDone flag,
 * which OpenSession sets and Disconnect reads, lives in the AutoFitManagerState entry obtained
 * through the base class.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
using System;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
 [Export(typeof(ISessionLifeCycleDataAccessor), IsSingleton = true)]
 internal class SessionLifeCycleDataAccessor : CommonDataAccessor, ISessionLifeCycleDataAccessor
 {
  [ImportingConstructor]
  public SessionLifeCycleDataAccessor(Lazy<IMediumConnectionStorage> mediumConnectionStorage, Lazy<IRemConnectionStorage> remConnectionStorage, [Instance(IsOptional = true)] ILogging<SessionLifeCycleDataAccessor> logging = null) : base(remConnectionStorage, mediumConnectionStorage, logging)
  {
  }

  public bool WasAutoFitSessionDone(SessionData sessionData)
  {
   return GetTemporarySession<AutoFitManagerState>(sessionData).WasAutoFitSessionDone;
  }

  public void SetWasAutoFitSessionDone(SessionData sessionData, bool value)
  {
   GetTemporarySession<AutoFitManagerState>(sessionData).WasAutoFitSessionDone = value;
  }

  public void ClearTemporaryData(SessionData sessionData)
  {
   // Removes every temporary entry named in the base class dictionary for this session id, as
   // binaural values, so CloseSession leaves none of them behind.
   foreach (var x in TemporarySessionNameDictionary)
   {
    sessionData.TemporaryData.RemoveBinauralValue(x.Value, sessionData.SessionId);
   }
  }
 }
}
