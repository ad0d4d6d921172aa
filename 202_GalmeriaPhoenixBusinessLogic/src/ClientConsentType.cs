namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The consents the client can give.
/// </summary>
public enum ClientConsentType
{
    ConversationActivity,
}
