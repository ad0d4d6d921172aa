namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Two kinds of real ear data.
/// </summary>
public enum RealEarDataType
{
    Recd,
    Reug,
}
