namespace Syrora.OneApp.Module.RemoteAssistance.Core.Flows;

/// <summary>
/// Help topics that can be opened before a visit.
/// </summary>
public enum BeforeTheVisitTopic
{
    LearnMore,
    SignIn,
    CreateAccount,
    Pairing,
    Connecting
}
