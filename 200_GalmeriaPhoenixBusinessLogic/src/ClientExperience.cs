namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// How experienced the client is with hearing instruments.
/// </summary>
public enum ClientExperience
{
    None,
    New,
    Experienced,
    Hearingaidexperienced,
    Firsthearinginstrument,
}
