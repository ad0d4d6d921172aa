/*
 * Module keys take the values 0 to 10 in order, so inserting a member renumbers every key after
 * it.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Enums;

public enum GodzillaModulesKey
{
    StartUp,
    PairingFlow,
    AboutTheApp,
    HelpAndSupport,
    MyProfile,
    RemoteAssistance,
    SoundControl,
    HearingAids,
    MenuMore,
    HearingFitness,
    Unknown,
}
