/*
 * Bridges pipe commands to the Noah module API: the constructor registers one handler per
 * CommandType, each handler reads its arguments from the command, calls IModuleApi and turns the
 * result into a DTO reply. FindAction and FindModule turn ids from the pipe into live Noah objects
 * and throw when Noah has none, and the ToDto overloads and CopyAction do the conversion. Noah
 * notifications travel the other way through OnNoahEvent as NoahEvent commands. The launchInfo
 * field is the only state kept between commands, so GetLaunchInfo has to be sent before
 * LaunchInfoGetAction can return anything. Dispose ends the event forwarding and disposes the
 * module API.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.ModuleApi;
using Galmeria.Phoenix.Office.NamedPipeImcProxy;
using Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;
using Microsoft.Extensions.Logging;

namespace Galmeria.Phoenix.Office.NoahProxy.Console
{
    /// <summary>
    /// Proxy side of the module API pipe: runs the module-API commands the application sends
    /// against the Noah module API and sends Noah's notifications back as NoahEvent commands.
    /// It is also the IMC client handed to modules launched through LaunchIMCModule.
    /// </summary>
    public class NoahProxyClient : ImcProxyClient
    {
        /// <summary>
        /// Every handler and the event subscription go through this one module API instance.
        /// </summary>
        private readonly IModuleApi moduleApi;
        private readonly ILogger logger;
        /// <summary>
        /// Set only by the GetLaunchInfo handler and replaced each time it runs;
        /// LaunchInfoGetAction replies null while it is still unset.
        /// </summary>
        private ILaunchInfo launchInfo;

        public NoahProxyClient(IModuleApi moduleApi, ILogger logger, TimeSpan timeout, TimeSpan heartbeat)
            : base(logger, timeout, heartbeat)
        {
            this.moduleApi = moduleApi;
            this.logger = logger;
            // Subscribed here and removed in Dispose before the module API is disposed, so events
            // stop being forwarded once the proxy is torn down.
            moduleApi.EventReceived += OnNoahEvent;

            // Any result other than Ok becomes an exception carrying the result, so a failed
            // connect never looks like the null reply of a successful one.
            AddOutOfReadLoopHandler(CommandType.Connect, async command =>
            {
                var result = await moduleApi.Connect(IntArgument(command, "moduleId"));
                if (result != ModuleConnectionResult.Ok)
                {
                    throw new InvalidOperationException($"Connecting to Noah failed: {result}");
                }

                return null;
            });
            // A null patient maps to a null reply through the IPatient overload of ToDto.
            AddOutOfReadLoopHandler(CommandType.GetCurrentPatient, async command => ToDto(await moduleApi.GetCurrentPatient()));
            AddOutOfReadLoopHandler(CommandType.GetCurrentUser, async command =>
            {
                var user = await moduleApi.GetCurrentUser();
                return user == null ? null : new UserDto { Name = user.Name };
            });
            // The reply is always null; the handler only caches the launch info for later
            // LaunchInfoGetAction commands.
            AddOutOfReadLoopHandler(CommandType.GetLaunchInfo, async command =>
            {
                launchInfo = await moduleApi.GetLaunchInfo();
                return null;
            });
            AddOutOfReadLoopHandler(CommandType.LaunchInfoGetAction, async command =>
                launchInfo == null ? null : ToDto(await launchInfo.GetAction()));
            AddOutOfReadLoopHandler(CommandType.GetAction, async command => ToDto(await moduleApi.GetAction(IntArgument(command, "actionId"))));
            AddOutOfReadLoopHandler(CommandType.GetActions, async command => ToDtoList(await moduleApi.GetActions()));
            // FindAction throws KeyNotFoundException for an unknown id, so the ActionGet handlers
            // never call into a null action.
            AddOutOfReadLoopHandler(CommandType.ActionGetArchivedActions, async command =>
                ToDtoList(await (await FindAction(command)).GetArchivedActions()));
            AddOutOfReadLoopHandler(CommandType.ActionGetFastView, async command =>
            {
                var fastView = await (await FindAction(command)).GetFastView();
                return fastView == null ? null : new FastViewDto { Format = fastView.Format, Data = fastView.Data };
            });
            // Public and private data go back exactly as Noah returns them, with no conversion.
            AddOutOfReadLoopHandler(CommandType.ActionGetPublicData, async command => await (await FindAction(command)).GetPublicData());
            AddOutOfReadLoopHandler(CommandType.ActionGetPrivateData, async command => await (await FindAction(command)).GetPrivateData());
            AddOutOfReadLoopHandler(CommandType.GetSessions, async command =>
                (await moduleApi.GetSessions()).Select(ToDto).ToList());
            AddOutOfReadLoopHandler(CommandType.GetCurrentSession, async command => ToDto(await moduleApi.GetCurrentSession()));
            // Properties are used without a null check; only ServerVersion may be null, and then
            // the reply has no version.
            AddOutOfReadLoopHandler(CommandType.GetNoahProperties, async command =>
            {
                var properties = await moduleApi.GetNoahProperties();
                return new NoahPropertiesDto
                {
                    MaxFastViewBlobSize = properties.MaxFastViewBlobSize,
                    ServerMachineName = properties.ServerMachineName,
                    ServerVersion = properties.ServerVersion == null
                        ? null
                        : new NoahVersionDto { FileMajorPart = properties.ServerVersion.FileMajorPart, FileMinorPart = properties.ServerVersion.FileMinorPart },
                };
            });
            AddOutOfReadLoopHandler(CommandType.GetUserSetupData, async command => await moduleApi.GetUserSetupData());
            AddOutOfReadLoopHandler(CommandType.SetUserSetupData, async command =>
            {
                // The argument is cast straight to byte[], so any other type in the command fails
                // with InvalidCastException.
                await moduleApi.SetUserSetupData((byte[])command.Arguments["setupData"]);
                return null;
            });
            AddOutOfReadLoopHandler(CommandType.ConvertAction, async command =>
            {
                // The target format arrives as a pipe number, goes through IntArgument and is then
                // narrowed to short for Noah. The converted action's data are fetched first, and
                // CopyAction then fills the ActionDto fields the DTO inherits.
                var converted = await moduleApi.ConvertAction(await FindAction(command), (short)IntArgument(command, "convertToFormat"));
                var dto = new ConvertedActionDto { PublicData = await converted.GetPublicData(), PrivateData = await converted.GetPrivateData() };
                CopyAction(converted, dto);
                return dto;
            });
            // patientInfo must already be an int[]; Noah's result is the reply.
            AddOutOfReadLoopHandler(CommandType.SetPatientByInfo, async command =>
                await moduleApi.SetPatientByInfo((int[])command.Arguments["patientInfo"]));
            AddOutOfReadLoopHandler(CommandType.GetModules, async command =>
                (await moduleApi.GetModules()).Select(ModuleDto.ToDto).ToList());
            // Rebuilds a Noah action from the INewAction argument: its data type code, format and
            // extension, description, group, data and hidden flag go to CreateAction, and the fast
            // view and referenced actions are added before saving. Noah's save result is the
            // reply.
            AddOutOfReadLoopHandler(CommandType.SaveAction, async command =>
            {
                var newAction = (INewAction)command.Arguments["action"];
                var action = moduleApi.CreateAction(newAction.DataType.Code, newAction.Description, newAction.ActionGroup,
                    newAction.GetPublicData(), newAction.DataType.Format, newAction.GetPrivateData(), newAction.DataType.FormatExt, newAction.Hidden);
                var fastView = await newAction.GetFastView();
                if (fastView != null)
                {
                    action.SetFastView(fastView.Format, fastView.Data);
                }

                // A null ReferencedActions list becomes an empty array, so Noah always gets an
                // array.
                action.SetReferencedActions(newAction.ReferencedActions ?? new int[0]);
                return await moduleApi.SaveAction(action);
            });
            AddOutOfReadLoopHandler(CommandType.AcceptToDisconnectCallBack, async command =>
            {
                await moduleApi.AcceptToDisconnectCallBack((bool)command.Arguments["accepted"]);
                return null;
            });
            AddOutOfReadLoopHandler(CommandType.CanSwitchPatientCallBack, async command =>
            {
                await moduleApi.CanSwitchPatientCallBack((bool)command.Arguments["accepted"]);
                return null;
            });
            // The proxy passes itself as the IMC client of the launched module, so that module's
            // calls come back through this same client.
            AddOutOfReadLoopHandler(CommandType.LaunchIMCModule, async command =>
                await moduleApi.LaunchIMC(await FindModule(command), this));
            AddOutOfReadLoopHandler(CommandType.CloseIMC, async command =>
            {
                await moduleApi.CloseIMC(await FindModule(command));
                return null;
            });
        }

        /// <summary>
        /// Copies every field of Noah's event into a DTO; a failed send is only logged through the
        /// faulted continuation, never rethrown to Noah.
        /// </summary>
        private void OnNoahEvent(object sender, NoahNotificationEventArgs e)
        {
            // Not awaited: Noah raises its events on the thread of the command that caused them, and
            // the reply can only come after that command has finished.
            CallThatReturnsVoid(new CommandDto
            {
                Command = CommandType.NoahEvent,
                Data = new NoahNotificationEventArgsDto
                {
                    NotificationType = e.NotificationType,
                    ActionId = e.ActionId,
                    SessionId = e.SessionId,
                    ModuleId = e.ModuleId,
                    ManufacturerId = e.ManufacturerId,
                    ICallbackHandlerRequest = e.ICallbackHandlerRequest,
                },
            }).ContinueWith(t => logger.LogError($"Forwarding Noah event {e.NotificationType} failed: {t.Exception?.InnerException?.Message}"),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Loads the action fresh from Noah by the actionId argument each time; a null from Noah
        /// becomes KeyNotFoundException naming the id.
        /// </summary>
        private async Task<IAction> FindAction(CommandDto command)
        {
            var actionId = IntArgument(command, "actionId");
            return await moduleApi.GetAction(actionId) ?? throw new KeyNotFoundException($"Noah has no action {actionId}.");
        }

        /// <summary>
        /// Only ModuleId is taken from the module argument; the instance used is the matching one
        /// in Noah's current module list, e.g. an argument with id 7 resolves to the listed module
        /// with id 7, or throws if none is listed.
        /// </summary>
        private async Task<IModule> FindModule(CommandDto command)
        {
            var moduleId = ((IModule)command.Arguments["module"]).ModuleId;
            return (await moduleApi.GetModules()).FirstOrDefault(m => m.ModuleId == moduleId)
                   ?? throw new KeyNotFoundException($"Noah has no module {moduleId}.");
        }

        /// <summary>
        /// Numbers arrive from the pipe as 64-bit integers.
        /// </summary>
        private static int IntArgument(CommandDto command, string name) => Convert.ToInt32(command.Arguments[name]);

        /// <summary>
        /// ToList runs the conversion at once, so the reply holds finished DTOs; a null action in
        /// the sequence becomes a null entry.
        /// </summary>
        private static List<ActionDto> ToDtoList(IEnumerable<IAction> actions) => actions.Select(ToDto).ToList();

        /// <summary>
        /// Null maps to null so handlers can pass Noah's result through without checks.
        /// </summary>
        private static ActionDto ToDto(IAction action)
        {
            if (action == null)
            {
                return null;
            }

            var dto = new ActionDto();
            CopyAction(action, dto);
            return dto;
        }

        /// <summary>
        /// Shared by ToDto and the ConvertAction handler so both replies carry the same fields.
        /// DataType is copied into a new DataTypeDto, and a null DataType stays null.
        /// </summary>
        private static void CopyAction(IAction action, ActionDto dto)
        {
            dto.ActionGroup = action.ActionGroup;
            dto.CreateDate = action.CreateDate;
            dto.DataType = action.DataType == null ? null : new DataTypeDto { Code = action.DataType.Code, Format = action.DataType.Format, FormatExt = action.DataType.FormatExt };
            dto.Description = action.Description;
            dto.Hidden = action.Hidden;
            dto.Id = action.Id;
            dto.Guid = action.Guid;
            dto.LastModifiedDate = action.LastModifiedDate;
            dto.ModuleId = action.ModuleId;
            dto.ReferencedActions = action.ReferencedActions;
        }

        /// <summary>
        /// The session's actions are converted through ToDtoList and wrapped read-only;
        /// session.Actions itself is used without a null check.
        /// </summary>
        private static SessionDto ToDto(ISession session) =>
            session == null ? null : new SessionDto(session, new ReadOnlyCollection<ActionDto>(ToDtoList(session.Actions)));

        private static PatientDto ToDto(IPatient patient) =>
            patient == null
                ? null
                : new PatientDto
                {
                    Address1 = patient.Address1,
                    Address2 = patient.Address2,
                    Address3 = patient.Address3,
                    BirthDate = patient.BirthDate,
                    City = patient.City,
                    Country = patient.Country,
                    CreateDate = patient.CreateDate,
                    Email = patient.Email,
                    FirstName = patient.FirstName,
                    Gender = patient.Gender,
                    HomeTelephone = patient.HomeTelephone,
                    Id = patient.Id,
                    Insurance1 = patient.Insurance1,
                    Insurance2 = patient.Insurance2,
                    LastName = patient.LastName,
                    MobileTelephone = patient.MobileTelephone,
                    Number = patient.Number,
                    Physician = patient.Physician,
                    PostalCode = patient.PostalCode,
                    Referral = patient.Referral,
                    SSNumber = patient.SSNumber,
                    Title = patient.Title,
                    WorkTelephone = patient.WorkTelephone,
                };

        /// <summary>
        /// The base is disposed first; the event and module API are released only on the disposing
        /// path, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Unsubscribing before the module API is disposed keeps a late Noah event from
                // being forwarded.
                moduleApi.EventReceived -= OnNoahEvent;
                // The proxy owns the module API: disposing disconnects from Noah.
                moduleApi.Dispose();
            }
        }
    }
}
