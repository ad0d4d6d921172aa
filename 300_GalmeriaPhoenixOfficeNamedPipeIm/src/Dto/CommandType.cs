/*
 * Names each kind of command carried in CommandDto.Command, from IMC server traffic and
 * action-data requests to callbacks, heartbeat, exception and stop messages.
 */
namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

/// <summary>
/// Members take implicit values from 0 in declaration order, so inserting or reordering one
/// renumbers every later member.
/// </summary>
public enum CommandType
{
	// Commands from Noah to IMC Server
	NoahEvent,
	ImcDataReady,
	ImcServerReady,
	Connect,
	KillNoahProxy,
	GetCurrentPatient,
	GetCurrentUser,
	LaunchInfoGetAction,
	GetLaunchInfo,

	// actions
	ActionGetArchivedActions,
	ActionGetFastView,
	ActionGetPublicData,
	ActionGetPrivateData,

	// Noah connection
	GetSessions,
	GetNoahProperties,
	GetUserSetupData,
	GetCurrentSession,
	SetUserSetupData,
	ConvertAction,
	SetPatientByInfo,
	GetModules,
	GetAction,
	SaveAction,
	GetActions,
	AcceptToDisconnectCallBack,
	CanSwitchPatientCallBack,
	LaunchIMCModule,
	CloseIMC,
	ImcExecuteCommand,
	Callback,
	HeartBeat,
	Exception,
	StopImcServer,
}
