namespace Galmeria.Phoenix.BusinessLogic.ResponseManager;

/// <summary>
/// Context in which a response type is offered (read from the response manager configuration, matched by name).
/// </summary>
public enum ResponseTypeContext
{
    Default,
}
