/*
 * Implements IModuleApi over a single ModuleAPI instance, turning its synchronous calls into
 * completed or faulted tasks and its objects into wrapper types. Every call runs on the caller's
 * thread inside ToTaskResult, so exceptions become faulted tasks instead of being thrown. Two
 * paths feed EventReceived. Module notifications arrive from EventPublisher.Notify and are mapped
 * to NoahNotificationEventArgs. Callback requests come from the inner CallbackHandler, which
 * raises an Unknown notification carrying the callback name and then blocks until
 * AcceptToDisconnectCallBack or CanSwitchPatientCallBack supplies the answer. Actions and modules
 * passed back in must be the ActionWrapper and ModuleWrapper instances this class hands out,
 * because they are cast to reach the wrapped objects.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Himsa.Noah.IMC;
using Himsa.Noah.Modules;
using Action = Himsa.Noah.Modules.Action;

namespace Galmeria.Phoenix.ModuleApi.NetFramework
{
    public sealed class ModuleApiWrapper : IModuleApi
    {
        /// <summary>
        /// Maximum description length; CreateAction cuts longer text.
        /// </summary>
        private const int ACTION_DESCRIPTION_LENGTH = 64;

        private readonly ModuleAPI moduleApi;
        private readonly CallbackHandler noahCallbacks;

        public ModuleApiWrapper()
        {
            // Created before ModuleAPI and handed to it on each Connect; its requests reach
            // EventReceived through NotifyEventReceived.
            noahCallbacks = new CallbackHandler(NotifyEventReceived);
            moduleApi = new ModuleAPI();
            // Stays subscribed for the wrapper's lifetime; Dispose removes the handler before
            // disposing the ModuleAPI, so no notification reaches EventReceived during shutdown.
            moduleApi.EventPublisher.Notify += EventPublisherOnNotify;
        }

        public void Dispose()
        {
            moduleApi.EventPublisher.Notify -= EventPublisherOnNotify;
            moduleApi.Dispose();
        }

        public Task<ModuleConnectionResult> Connect(int moduleId)
        {
            // Any exception from Connect becomes a faulted task; a normal return always reports
            // Success.
            return ToTaskResult(() =>
            {
                moduleApi.Connect(moduleId, noahCallbacks);
                return ModuleConnectionResult.Success;
            });
        }

        public Task<bool> Disconnect()
        {
            return ToTaskResult(() =>
            {
                moduleApi.Disconnect();
                return true;
            });
        }

        public Task<int> SaveAction(INewAction action)
        {
            return ToTaskResult(() =>
            {
                //action is always ActionWrapper zie Contract in Module-Api/Contract/IModuleApi.cs
                var actionWrapper = (ActionWrapper)action;

                // Adds the action to the current session; if there is no current session, the task
                // faults with NullReferenceException.
                return moduleApi.CurrentSession.Actions.Add(actionWrapper.WrappedAction);
            });
        }

        public Task<IAction> GetAction(int actionId)
        {
            return ToTaskResult((Func<IAction>)(() =>
            {
                // Searches every session of the current patient in order and takes the first
                // action with the id. An id such as 7 that appears in no session gives a null
                // result, not a fault.
                var matchingAction = moduleApi.CurrentPatient.Sessions.SelectMany<Session, Action>((Func<Session, System.Collections.Generic.IEnumerable<Action>>)(s => s.Actions)).FirstOrDefault<Action>((Func<Action, bool>)(a => a.Id == actionId));
                if (matchingAction == null) return null;
                return new ActionWrapper(matchingAction);
            }));
        }

        public Task<System.Collections.Generic.IReadOnlyList<IAction>> GetActions()
        {
            // Wraps only the current session's actions, eagerly, so the list is a snapshot taken
            // at call time.
            return ToTaskResult((Func<System.Collections.Generic.IReadOnlyList<IAction>>)(() =>
                moduleApi.CurrentSession.Actions.Select((Func<Action, ActionWrapper>)(a => new ActionWrapper(a))).ToList()));
        }

        public Task<IPatient> GetCurrentPatient()
        {
            return ToTaskResult<IPatient>(() =>
            {
                var patient = moduleApi.CurrentPatient;
                // GetCurrentPatient, GetCurrentSession, GetCurrentUser and GetLaunchInfo each give
                // a null result when the API has no such object, instead of faulting.
                return patient == null ? null : new PatientWrapper(patient);
            });
        }

        public Task<ISession> GetCurrentSession()
        {
            return ToTaskResult<ISession>(() =>
            {
                var session = moduleApi.CurrentSession;
                return session == null ? null : new SessionWrapper(session);
            });
        }

        public Task<IUser> GetCurrentUser()
        {
            return ToTaskResult<IUser>(() =>
            {
                var user = moduleApi.CurrentUser;
                return user == null ? null : new UserWrapper(user);
            });
        }

        public Task<ILaunchInfo> GetLaunchInfo()
        {
            return ToTaskResult<ILaunchInfo>(() =>
            {
                var launchInfo = moduleApi.GetLaunchInfo();
                return launchInfo == null ? null : new LaunchInfoWrapper(launchInfo);
            });
        }

        public Task<System.Collections.Generic.IReadOnlyList<IModule>> GetModules()
        {
            return ToTaskResult<System.Collections.Generic.IReadOnlyList<IModule>>(() =>
                moduleApi.Modules.Select(m => new ModuleWrapper(m)).ToList());
        }

        public Task<INoahProperties> GetNoahProperties()
        {
            return ToTaskResult<INoahProperties>(() => new NoahPropertiesWrapper(ModuleAPI.GetNoahProperties()));
        }

        public Task<System.Collections.Generic.IReadOnlyList<ISession>> GetSessions()
        {
            // Unlike GetCurrentPatient, a missing current patient here faults the task with
            // NullReferenceException.
            return ToTaskResult<System.Collections.Generic.IReadOnlyList<ISession>>(() =>
                moduleApi.CurrentPatient.Sessions.Select(s => new SessionWrapper(s)).ToList());
        }

        public Task<byte[]> GetUserSetupData()
        {
            // Also faults if there is no current user, as SetUserSetupData does.
            return ToTaskResult((Func<byte[]>)(() => moduleApi.CurrentUser.GetSetupData()));
        }

        public Task SetUserSetupData(byte[] setupData)
        {
            return ToTaskResult((System.Action)(() => moduleApi.CurrentUser.SetSetupData(setupData)));
        }

        public Task<SetPatientByInfoResult> SetPatientByInfo(int[] patientInfo)
        {
            return ToTaskResult<SetPatientByInfoResult>(() =>
            {
                // patientId is copied into the result only when the call reports success; a false
                // return maps to PatientNotFound and leaves PatientId unset.
                var result = moduleApi.SetPatientByInfo(
                    patientInfo,
                    out var patientId
                );

                if (result)
                {
                    return new SetPatientByInfoResult
                    {
                        Status = SetPatientByInfoResultStatus.Success,
                        PatientId = patientId
                    };
                }
                else
                {
                    return new SetPatientByInfoResult
                    {
                        Status = SetPatientByInfoResultStatus.PatientNotFound
                    };
                }
            });
        }

        public Task<bool> LaunchIMC(IModule imcModule, object clientCallbackObject)
        {
            return ToTaskResult<bool>(() =>
            {
                // Both casts require the types this class hands out or expects: the module must be
                // a ModuleWrapper and the callback object must implement IIMCClient. The callback
                // object is wrapped in IMCServerCallbacks before launch.
                var module = (ModuleWrapper)imcModule;
                var callbacks = new IMCServerCallbacks((IIMCClient)clientCallbackObject);
                module.WrappedModule.LaunchIMCModule(callbacks);
                return true;
            });
        }

        public Task CloseIMC(IModule imcModule)
        {
            return ToTaskResult(() => ((ModuleWrapper)imcModule).WrappedModule.CloseIMC());
        }

        public Task AcceptToDisconnectCallBack(bool accepted)
        {
            // Releases a thread blocked in CallbackHandler.AcceptToDisconnect, giving it this
            // answer.
            return ToTaskResult(()=> noahCallbacks.DisconnectRequestReply(accepted));
        }

        public Task CanSwitchPatientCallBack(bool accepted)
        {
            // Releases a thread blocked in CallbackHandler.CanSwitchPatient, giving it this
            // answer.
            return ToTaskResult(() => noahCallbacks.SwitchPatientRequestReply(accepted));
        }

        public event EventHandler<NoahNotificationEventArgs> EventReceived;

        public INewAction CreateAction(short actionType, string description, DateTime creationDate, byte[] publicData, int publicFormat, byte[] privateData, int privateFormat,
            bool isHidden = false)
        {
            // DeviceType is fixed at 0 and creationDate is stored as ActionGroup. Hidden starts
            // false here and is set from isHidden only after the data is attached.
            var action = new Action
            {
                DeviceType = 0,
                ActionGroup = creationDate,
                Hidden = false,
                DataType = new DataType
                {
                    Code = actionType,
                    Format = (short)publicFormat,
                    FormatExt = (short)privateFormat
                }
            };

            action.SetPrivateData(privateData);
            action.SetPublicData(publicData);

            if (description != null)
            {
                // Text over 64 characters is cut to 63: a 70-character description keeps its first
                // 63 characters, while exactly 64 is kept whole. A null description leaves the
                // property untouched.
                action.Description = description.Length > ACTION_DESCRIPTION_LENGTH
                        ? description.Substring(0, ACTION_DESCRIPTION_LENGTH - 1)
                        : description
                    ;
            }

            // Starts with no referenced actions; ActionWrapper.SetReferencedActions can fill them
            // later.
            action.ReferencedActions = [];
            action.Hidden = isHidden;

            return new ActionWrapper(action);
        }

        public Task<IAction> ConvertAction(IAction action, short convertToFormat)
        {
            // Wraps the Action that ConvertData returns for the target format; an input that is
            // not an ActionWrapper faults with InvalidCastException.
            return ToTaskResult(() => (IAction)new ActionWrapper((((ActionWrapper)action).WrappedAction).ConvertData(convertToFormat)));
        }

        private void EventPublisherOnNotify(object sender, EventArgs e)
        {
            // Each known notification type maps to the member of the same name; any other value
            // becomes Unknown.
            NoahNotificationType MapNotificationType(NotificationType notificationType)
            {
                switch (notificationType)
                {
                    case Himsa.Noah.Modules.NotificationType.ActionDeleted:
                        return NoahNotificationType.ActionDeleted;
                    case Himsa.Noah.Modules.NotificationType.ActionSaved:
                        return NoahNotificationType.ActionSaved;
                    case Himsa.Noah.Modules.NotificationType.ActionSavedAsNew:
                        return NoahNotificationType.ActionSavedAsNew;
                    case Himsa.Noah.Modules.NotificationType.PatientChanged:
                        return NoahNotificationType.PatientChanged;
                    case Himsa.Noah.Modules.NotificationType.SessionChanged:
                        return NoahNotificationType.SessionChanged;
                    case Himsa.Noah.Modules.NotificationType.ViewActionRequest:
                        return NoahNotificationType.ViewActionRequest;
                    case Himsa.Noah.Modules.NotificationType.UIActionVisibilityChanged:
                        return NoahNotificationType.UIActionVisibilityChanged;
                    case Himsa.Noah.Modules.NotificationType.QuitApplication:
                        return NoahNotificationType.QuitApplication;
                    case Himsa.Noah.Modules.NotificationType.RequestForSamples:
                        return NoahNotificationType.RequestForSamples;
                    default:
                        return NoahNotificationType.Unknown;
                }
            }

            NoahNotificationEventArgs MapEventArgs(NotifyEventArgs notification)
            {
                // Ids are copied across and the callback-name slot is left empty; that empty name
                // is what separates these from CallbackHandler requests, which also use Unknown.
                return new NoahNotificationEventArgs(
                    MapNotificationType(notification.Notification),
                    notification.ActionId,
                    notification.SessionId,
                    notification.ModuleId,
                    notification.ManufacturerId,
                    string.Empty
                );
            }

            // Event args of any other type are ignored.
            if (e is NotifyEventArgs notifyEventArgs)
            {
                NotifyEventReceived(MapEventArgs(notifyEventArgs));
            }
        }

        private void NotifyEventReceived(NoahNotificationEventArgs args)
        {
            // Raised on whichever thread delivered the notification or callback request.
            EventReceived?.Invoke(this, args);
        }

        /// <summary>
        /// The delegate runs before return, so the task is already complete or faulted and never
        /// pending.
        /// </summary>
        private static Task ToTaskResult(System.Action action)
        {
            try
            {
                action();
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        private static Task<T> ToTaskResult<T>(Func<T> func)
        {
            try
            {
                return Task.FromResult(func());
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }

        /// <summary>
        /// Callback handler given to ModuleAPI.Connect. Each request clears its answer flag, raises
        /// a notification that names the callback, and blocks on its AutoResetEvent. It stays
        /// blocked until the matching reply method stores the answer and signals.
        /// </summary>
        private sealed class CallbackHandler : ICallbackHandler, IDisposable
        {
            private readonly Action<NoahNotificationEventArgs> notifyEventReceived;
            private bool acceptToDisconnect;
            private bool acceptToSwitchPatient;

            private AutoResetEvent disconnectEvent = new AutoResetEvent(false);
            private AutoResetEvent switchPatientEvent = new AutoResetEvent(false);

            public CallbackHandler(Action<NoahNotificationEventArgs> notifyEventReceived)
            {
                this.notifyEventReceived = notifyEventReceived;
            }

            public bool CanSwitchPatient()
            {
                // Reset discards any reply signalled before this request; the flag starts false,
                // so the request is only accepted by an explicit reply of true.
                switchPatientEvent.Reset();

                acceptToSwitchPatient = false;

                NotifyCallbackRequest(nameof(CanSwitchPatient));

                // Waits with no timeout, so the calling thread stays blocked until
                // CanSwitchPatientCallBack is called.
                switchPatientEvent.WaitOne();

                return acceptToSwitchPatient;
            }

            public bool AcceptToDisconnect()
            {
                disconnectEvent.Reset();

                acceptToDisconnect = false;

                NotifyCallbackRequest(nameof(AcceptToDisconnect));

                // Waits with no timeout, so the calling thread stays blocked until
                // AcceptToDisconnectCallBack is called.
                disconnectEvent.WaitOne();

                return acceptToDisconnect;
            }

            private void NotifyCallbackRequest(string callbackName)
            {
                // All ids are zero and the type is Unknown, so only the callback name identifies
                // the request.
                notifyEventReceived(new NoahNotificationEventArgs(NoahNotificationType.Unknown, 0, 0, 0, 0, callbackName));
            }

            public void DisconnectRequestReply(bool accept)
            {
                acceptToDisconnect = accept;
                // The answer is written before Set so that the woken thread reads this reply.
                disconnectEvent.Set();
            }

            public void SwitchPatientRequestReply(bool accept)
            {
                acceptToSwitchPatient = accept;
                switchPatientEvent.Set();
            }

            public void Dispose()
            {
                disconnectEvent.Dispose();
                switchPatientEvent.Dispose();
            }
        }
    }
}
