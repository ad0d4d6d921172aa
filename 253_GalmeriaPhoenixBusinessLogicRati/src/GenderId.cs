namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;

/// <summary>
/// Gender codes with explicit values; Unknown is zero, and therefore the default.
/// </summary>
public enum GenderId
{
    Unknown = 0,
    Male = 1,
    Female = 2,    
}
