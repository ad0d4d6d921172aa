/*
 * Kinds of intent, whose declared order sets each member's implicit integer value from zero.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts;

public enum IntentType
{
    ChangeProgram,

    ChangeVolume,

    ChangeMute,

    ChangeSoundBooster,

    DisableRemoteMic,

    GetCurrentLanguageResources,

    RequestRefresh,

    AddLog
}
