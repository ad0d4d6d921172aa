namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The client's gender as the office data give it. The office and Noah keep it as a number: 0 none given, 1 male,
/// 2 female (the casts from the office's number rely on these values).
/// </summary>
public enum GenderId
{
    None = 0,
    Male = 1,
    Female = 2,
    Undefined = 3,
    Unspecified = 4,
}
